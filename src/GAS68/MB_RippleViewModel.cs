/*
 * Keeps one speed value for the RIPPLE value of MB_MODE_CMD and turns it into rows of a device
 * send buffer. The speed is held in the shared NavigationViewModel.Instance.mixButtom.ripple
 * state, and setting it increments newTaskID. OPEN creates the inherited page thread once,
 * unblocks it and selects RIPPLE in MB_Mode, while CLOSE only blocks it again. PageThread_Proc
 * writes one row with the mode and the speed, split into two bytes, into the ring buffer of the
 * connection at conn_index.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.GAS68
{
    public class MB_RippleViewModel : ViewModelBase
    {
        private static MB_RippleViewModel _Instance;
        /// <summary>
        /// Created lazily on the first read; the setter can replace the instance.
        /// </summary>
        static public MB_RippleViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_RippleViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }
        /// <summary>
        /// Stored as a ushort in ripple.speed1, so the int is cut to 16 bits: 70000 is kept as 4464
        /// and -1 as 65535. The check compares the stored value with the raw int, so setting 70000
        /// again still counts as a change. No property change is raised.
        /// </summary>
        public int RippleSpeed
        {
            set
            {
                if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ripple.speed1 = (ushort)value;
                    ++newTaskID; 
                    
                }
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.ripple.speed1;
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
            switch ((MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true))
            {
                case MB_RipplePageCmd.OPEN:
                    // The thread is made once; later OPENs only unblock it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();                  /* 允许该页面的thread开始工作 */
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RIPPLE;
                    ++newTaskID;
                    IsEnabled = true;
                    break;
                case MB_RipplePageCmd.CLOSE:
                    // The thread and MB_Mode are kept, so a later OPEN reuses the same thread.
                    mre.Reset();                /* 禁止该页面的thread开始工作 */
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // With no selected connection (-1), nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)0x05;
                // Byte 2 is taken from mixButtom.mode, not from the MB_Mode that OPEN sets.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed is written low byte first: 300 (0x012C) gives byte 3 = 0x2C and byte 4
                // = 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)RippleSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(RippleSpeed >> 8);
                // Advances the row index and wraps it so that it stays in 0..511.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
