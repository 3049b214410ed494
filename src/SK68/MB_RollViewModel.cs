/*
 * Holds the roll lighting page's speed, which lives in
 * NavigationViewModel.Instance.mixButtom.roll.speed1 rather than in this object. Opening selects
 * the ROLL mode, creates the page thread the first time and sets mre, while closing resets mre.
 * PageThread_Proc writes one record of mode and speed into the selected device's send buffer and
 * advances the write index, wrapping after 512 rows.
 */
namespace RenraDex.Keyboard.SK68
{
    using System;

    using System.Windows;

    using Helpers;

    public class MB_RollViewModel : ViewModelBase
    {
        private static MB_RollViewModel _instance = null;
        /// <summary>
        /// The first read creates the shared instance. The setter replaces it outright.
        /// </summary>
        public static MB_RollViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_RollViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Backed by a ushort field, so the setter's cast wraps values outside 0 to 65535, for
        /// example 65536 becomes 0. Setting an equal value leaves newTaskID alone, and no change
        /// notification is sent.
        /// </summary>
        public int RollSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load reuses the Open path of PageCmd.
            PageCmd.Execute("Open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return (true);
        }

        public override void PageCmd_Execute(object parameter)
        {
            // "Open" and "Close" match OPEN and CLOSE whatever their case. Any other name, or a
            // non-string parameter, throws.
            MB_RollPageCmd cmd = (MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MB_RollPageCmd.OPEN:
                    // Only the first Open creates the thread; later ones just set mre.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.ROLL;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_RollPageCmd.CLOSE:
                    // Close does not stop the thread or clear the speed.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1 no device is selected and the method returns without writing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 is mixButtom.mode, while bytes 0 and 1 hold the same fixed 8 and 5 as the
                // other pages.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Bytes 3 and 4 hold the speed low byte first, so 1000 (0x03E8) is sent as 232
                // then 3.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)RollSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(RollSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Wraps the row index, so after 511 the next record goes to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
