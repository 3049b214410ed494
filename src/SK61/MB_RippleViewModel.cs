/*
 * Edits the speed of one lighting mode. The speed is stored as a 16-bit value in
 * NavigationViewModel.Instance.mixButtom.ripple, so it outlasts this page model. OPEN starts the
 * inherited page thread once, sets mre and selects the mode in MB_Mode; CLOSE resets mre. When a
 * device is connected, PageThread_Proc packs the mode and speed into the next row of that device's
 * 512-row send buffer and moves the write index on.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Threading;

namespace RenraDex.Keyboard.SK61
{
    public class MB_RippleViewModel : ViewModelBase
    {
        static private MB_RippleViewModel _instance;
        /// <summary>
        /// Creates the shared instance lazily on first read. The setter can swap in another one.
        /// </summary>
        static public MB_RippleViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MB_RippleViewModel();
                return _instance;
            }
            set => _instance = value;
        }

        /// <summary>
        /// The value is cast to ushort, so 70000 is stored as 70000 - 65536 = 4464. An unchanged
        /// value skips both the write and the newTaskID bump, and no change notification is raised.
        /// </summary>
        public int RippleSpeed
        {
            get => NavigationViewModel.Instance.mixButtom.ripple.speed1;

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
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Matches the command name without regard to case. An unknown name makes Enum.Parse
            // throw.
            switch ((MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true))
            {
                case MB_RipplePageCmd.OPEN:
                    // The thread is created on the first OPEN only. After a CLOSE, reopening sets
                    // mre on the same thread.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RIPPLE;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_RipplePageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Column 2 is read here from mixButtom.mode, not from MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed goes low byte first: 300 = 0x012C puts 0x2C in column 3 and 0x01 in
                // column 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)RippleSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(RippleSpeed >> 8);
                // Wraps the write index at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
