/*
 * Keeps one speed value for the ROLL value of MB_MODE_CMD and turns it into rows of a device send
 * buffer. The speed is held in the shared NavigationViewModel.Instance.mixButtom.roll state, and
 * changing it increments newTaskID. OPEN creates the inherited page thread once, unblocks it and
 * selects ROLL in MB_Mode, and CLOSE blocks it again. PageThread_Proc adds one row with the mode
 * and the speed, split into two bytes, to the ring buffer of the connection at conn_index.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.GAS68
{
    public class MB_RollViewModel : ViewModelBase
    {
        private static MB_RollViewModel _Instance;
        /// <summary>
        /// Created lazily on the first read; the setter can replace the instance.
        /// </summary>
        static public MB_RollViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_RollViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }
        /// <summary>
        /// Held as a ushort in roll.speed1, so the int is truncated: 65536 is stored as 0 and -2 as
        /// 65534. Because the check compares against the raw int, repeating an out-of-range value
        /// still counts as a change. No property change is raised.
        /// </summary>
        public int RollSpeed
        {
            set
            {
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (ushort)value;
                    ++newTaskID;
                }
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.speed1;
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
            // Matching ignores case; unknown names throw, and a parameter that is not a string
            // fails the cast.
            switch ((MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (string)parameter, true))
            {
                case MB_RollPageCmd.OPEN:
                    // Only the first OPEN builds the thread; afterwards it is just unblocked.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();                  /* 允许该页面的thread开始工作 */
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROLL;
                    ++newTaskID;
                    IsEnabled = true;
                    break;
                case MB_RollPageCmd.CLOSE:
                    // The thread stays alive and blocked until the next OPEN.
                    mre.Reset();                /* 禁止该页面的thread开始工作 */
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // No row is written while conn_index is -1, meaning no connection is chosen.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)0x05;
                // The mode byte comes from mixButtom.mode rather than from MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Little-endian split: 1000 (0x03E8) gives byte 3 = 0xE8 and byte 4 = 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)RollSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(RollSpeed >> 8);
                // Next row, wrapped to 0..511, so the buffer is reused as a ring.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
