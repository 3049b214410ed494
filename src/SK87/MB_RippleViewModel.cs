/*
 * Binds a single speed value to the shared mixButtom.ripple record and copies it, split into two
 * bytes, into the active connection's send buffer. Changing the speed increments newTaskID but
 * raises no change notification. The Open page command creates the page thread on first use, calls
 * mre.Set, switches MB_Mode to RIPPLE and enables the page; Close calls mre.Reset and disables it.
 */
using System;

namespace RenraDex.Keyboard.SK87
{
    public class MB_RippleViewModel : Helpers.ViewModelBase
    {
        public static MB_RippleViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_RippleViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }
        private static MB_RippleViewModel instance = null;

        public int RippleSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ripple.speed1;
            }
            // The comparison uses the int value but the store casts to ushort, so out-of-range
            // input wraps: -1 is stored as 65535 and 65536 as 0.
            set
            {
                if(NavigationViewModel.Instance.mixButtom.ripple.speed1 != value)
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
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case; a null, unknown or non-string parameter throws rather than
            // being ignored.
            switch ((MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true))
            {
                case MB_RipplePageCmd.OPEN:
                    // The page thread is created only on the first Open; later Opens just set mre
                    // again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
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

        /// <summary>
        /// Fills row writeAddr of the active connection's send buffer with 8 and 5, the mode byte
        /// taken from mixButtom.mode rather than MB_Mode, and the speed, then advances writeAddr;
        /// nothing happens while conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if(NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed goes low byte first: 300 gives 44 in slot 3 and 1 in slot 4, and since
                // the getter ranges over 0 to 65535 the high byte loses no bits.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)RippleSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(RippleSpeed >> 8);
                // The index advances only once the row is complete and wraps at 512, so 511 is
                // followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
