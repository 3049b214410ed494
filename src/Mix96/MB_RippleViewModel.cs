/*
 * Holds the ripple effect's speed and writes it to the device through the active connection's send
 * buffer. RippleSpeed reads and writes NavigationViewModel.Instance.mixButtom.ripple.speed1. OPEN
 * starts the page thread once, sets mre, selects RIPPLE as MB_Mode and enables the page, and CLOSE
 * resets mre and disables it. PageThread_Proc writes bytes 0 and 1, mixButtom.mode and the speed
 * into the current slot and advances the ring index.
 */
using System;
using System.Windows;

namespace RenraDex.Keyboard.Mix96
{
    public class MB_RippleViewModel : Helpers.ViewModelBase
    {
        private static MB_RippleViewModel _Instance;
        /// <summary>
        /// Lazily created shared instance; a null assignment causes a new one on the next read.
        /// </summary>
        public static MB_RippleViewModel Instance
        {
            get { if (_Instance == null) _Instance = new MB_RippleViewModel(); return _Instance; }
            set { _Instance = value; }
        }

        /// <summary>
        /// Narrowed to ushort when stored, so 70000 becomes 4464; newTaskID is bumped only when the
        /// value differs.
        /// </summary>
        public int RippleSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.ripple.speed1; }
            set { if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value) { NavigationViewModel.Instance.mixButtom.ripple.speed1 = (ushort)value; newTaskID++; } }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load goes through OPEN.
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Ignores case when parsing; unknown names throw.
            switch ((MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true))
            {
                case MB_RipplePageCmd.OPEN:
                    // Only the first open creates the page thread.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RIPPLE;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_RipplePageCmd.CLOSE:
                    // CLOSE leaves MB_Mode and the stored speed untouched.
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
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 comes from mixButtom.mode, not from the MB_Mode set in OPEN; bytes 3 and
                // 6 to 11 keep the slot's older contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Speed is split low byte first: 513 gives 1 then 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RippleSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RippleSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Wraps writeAddr back to 0 after slot 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
