/*
 * Backs the ripple lighting page, whose one setting is the speed kept in
 * NavigationViewModel.Instance.mixButtom.ripple.speed1. Open marks RIPPLE as the active mode,
 * creates the page thread once and sets mre, while Close resets mre. PageThread_Proc copies the
 * mode byte and the speed, split into two bytes, into the next row of the connected device's send
 * buffer and steps the write index around 512 rows.
 */
namespace RenraDex.Keyboard.SK68
{
    using System;

    using System.Windows;

    using Helpers;

    public class MB_RippleViewModel : ViewModelBase
    {
        private static MB_RippleViewModel _instance = null;
        /// <summary>
        /// Created on the first read and then shared. Assigning Instance swaps in another object.
        /// </summary>
        public static MB_RippleViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_RippleViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// The stored field is a ushort, so reads give 0 to 65535 and the setter's cast wraps
        /// anything outside that range: 70000 is stored as 4464 and -1 as 65535. newTaskID rises
        /// only when the value changes, and no property change is raised.
        /// </summary>
        public int RippleSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ripple.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ripple.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("Open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return (true);
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored, so the "Open" sent by LoadedCmd_Execute matches OPEN. An unknown
            // name throws.
            MB_RipplePageCmd cmd = (MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MB_RipplePageCmd.OPEN:
                    // Reopening after Close reuses the thread made the first time.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.RIPPLE;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // Close keeps the thread and the stored speed and only resets mre.
                case MB_RipplePageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 comes from mixButtom.mode, not from the MB_Mode that Open assigns.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed is written low byte first. For 300 (0x012C), byte 3 gets 44 and byte 4
                // gets 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)RippleSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(RippleSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The index returns to 0 after row 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
