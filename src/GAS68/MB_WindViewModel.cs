/*
 * Keeps one speed value for the WIND value of MB_MODE_CMD and turns it into rows of a device send
 * buffer. The value is held in the shared NavigationViewModel.Instance.mixButtom.wind state, and
 * changing it increments newTaskID. OPEN creates the inherited page thread once, unblocks it and
 * selects WIND in MB_Mode, while CLOSE blocks it again. PageThread_Proc appends one row with the
 * mode and the speed, split into two bytes, to the ring buffer of the connection at conn_index.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.GAS68
{
    public class MB_WindViewModel : ViewModelBase
    {
        private static MB_WindViewModel _Instance;
        /// <summary>
        /// Created lazily on the first read; the setter can replace the instance.
        /// </summary>
        static public MB_WindViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_WindViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }
        /// <summary>
        /// Saved as a ushort in wind.speed1, so the int is truncated: 65537 is stored as 1, and -1
        /// as 65535. Since the check compares against the raw int, such inputs count as a change on
        /// every set. No property change is raised.
        /// </summary>
        public int WindSpeed
        {
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wind.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wind.speed1 = (ushort)value;
                    ++newTaskID;
                    
                }
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.wind.speed1;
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
            // The parse ignores case; an unknown name throws, and a non-string parameter fails the
            // cast.
            switch ((MB_WindPageCmd)Enum.Parse(typeof(MB_WindPageCmd), (string)parameter, true))
            {
                case MB_WindPageCmd.OPEN:
                    // The thread is made on the first OPEN; later OPENs only unblock it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();                  /* 允许该页面的thread开始工作 */
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WIND;
                    ++newTaskID;
                    IsEnabled = true;
                    break;
                case MB_WindPageCmd.CLOSE:
                    // The thread remains alive but blocked until OPEN runs again.
                    mre.Reset();                /* 禁止该页面的thread开始工作 */
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // When conn_index is -1, meaning no connection is chosen, no row is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)0x05;
                // Byte 2 comes from mixButtom.mode, not from the MB_Mode set on OPEN.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed is split low byte first: 258 (0x0102) gives byte 3 = 0x02 and byte 4 =
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)WindSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(WindSpeed >> 8);
                // Advances the row index and wraps it into 0..511, so rows are reused as a ring.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
