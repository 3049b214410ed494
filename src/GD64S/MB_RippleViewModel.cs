/*
 * Binds the GD64S ripple lighting page to the speed held in
 * NavigationViewModel.Instance.mixButtom.ripple and queues it for the connected device.
 * RippleSpeed reads and writes that shared field and increments newTaskID only when the value
 * really changes. OPEN, sent directly or via LoadedCmd, creates the page thread on first use, sets
 * mre, selects the RIPPLE mode and enables the page. CLOSE resets mre and disables the page.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.GD64S
{
    public class MB_RippleViewModel : ViewModelBase
    {
        private static MB_RippleViewModel _Instance;
        public static MB_RippleViewModel Instance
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
        /// The field is a ushort, so the setter's cast truncates in the default unchecked context:
        /// 70000 is stored as 4464, and -1 as 65535. The comparison uses the untruncated int, so
        /// such values count as a change on every assignment.
        /// </summary>
        public int RippleSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.ripple.speed1; }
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
            // Case-insensitive parse of the string parameter. A name that is not a
            // MB_RipplePageCmd member throws.
            switch ((MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true))
            {
                case MB_RipplePageCmd.OPEN:
                    // The thread is created only once, because tPage stays non-null after the
                    // first OPEN.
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

        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Offsets 0 and 1 hold the fixed bytes 0x08 and 5. Offset 2 is copied from
                // mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed is split low byte first: 300 gives 44 (300 & 0xFF) at offset 3 and 1
                // (300 >> 8) at offset 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(RippleSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(RippleSpeed >> 8);
                // Wrapping right after the increment keeps writeAddr in 0 to 511, so row 511 is
                // followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
