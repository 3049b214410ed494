/*
 * Keeps two 16-bit values, a speed and a count, for the STAR value of MB_MODE_CMD, and turns them
 * into rows of a device send buffer. Both values are held in the shared
 * NavigationViewModel.Instance.mixButtom.star state, as speed1 and speed2, and changing either one
 * increments newTaskID. OPEN creates the inherited page thread once, unblocks it and selects STAR
 * in MB_Mode, while CLOSE blocks it again. PageThread_Proc writes the mode and both values, each
 * split into two bytes, as one row of the ring buffer of the connection at conn_index.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.GAS68
{
    public class MB_StarViewModel : ViewModelBase
    {
        private static MB_StarViewModel _Instance;
        /// <summary>
        /// Created lazily on the first read; the setter can swap in another instance.
        /// </summary>
        static public MB_StarViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_StarViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }
        /// <summary>
        /// Stored in star.speed1 as a ushort, so the int is truncated (70000 becomes 4464). The
        /// comparison uses the raw int, so an out-of-range value counts as changed on every set. No
        /// property change is raised.
        /// </summary>
        public int StarSpeed
        {
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (ushort)value;
                    ++newTaskID;
                }
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed1;
            }
        }
        /// <summary>
        /// Kept in star.speed2, not in a count field, and truncated to 16 bits the same way as
        /// StarSpeed. Each real change increments newTaskID.
        /// </summary>
        public int StarCnt
        {
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (ushort)value;
                    ++newTaskID;
                }
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed2;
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
            switch ((MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true))
            {
                case MB_StarPageCmd.OPEN:
                    // The thread is built on the first OPEN only; later OPENs unblock the existing
                    // one.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();                  /* 允许该页面的thread开始工作 */
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                    ++newTaskID;
                    IsEnabled = true;
                    break;
                case MB_StarPageCmd.CLOSE:
                    // The thread stays alive and blocked, ready for the next OPEN.
                    mre.Reset();                /* 禁止该页面的thread开始工作 */
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // -1 means no connection is selected, so nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)0x05;
                // Byte 2 comes from mixButtom.mode, not from the MB_Mode that OPEN sets.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed fills bytes 3 and 4, low byte first: 300 (0x012C) gives 0x2C, then
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StarSpeed >> 8);
                // The count follows in bytes 5 and 6 with the same order: 20 gives 0x14, then
                // 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(StarCnt >> 8);
                // Advances to the next row and wraps it into 0..511: 511 goes to 0.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
