/*
 * Backs the stream lighting page, whose speed is kept in
 * NavigationViewModel.Instance.mixButtom.stream.speed1. Open marks STREAM as the active mode,
 * creates the page thread on first use and sets mre, while Close resets mre. PageThread_Proc
 * copies the mode byte and the two-byte speed into the next row of the connected device's send
 * buffer and steps the write index around 512 rows.
 */
namespace RenraDex.Keyboard.SK68
{
    using System;

    using System.Windows;

    using Helpers;

    public class MB_StreamViewModel : ViewModelBase
    {
        private static MB_StreamViewModel _instance = null;
        /// <summary>
        /// Made on the first read and shared after that. Assigning Instance replaces it.
        /// </summary>
        public static MB_StreamViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_StreamViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// The ushort store wraps any int outside 0 to 65535, so -1 is kept as 65535. An equal
        /// value changes nothing, and no change notification is raised.
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.stream.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.stream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load goes through the same Open command.
            PageCmd.Execute("Open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return (true);
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case. An unknown name or a non-string parameter throws before the
            // switch is reached.
            MB_StreamPageCmd cmd = (MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MB_StreamPageCmd.OPEN:
                    // A second Open after Close reuses the existing thread.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_StreamPageCmd.CLOSE:
                    // Close only resets mre and disables the page; the speed and the thread stay.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Skips queuing while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 comes from mixButtom.mode rather than from MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed is written low byte first, so 256 gives 0 in byte 3 and 1 in byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
