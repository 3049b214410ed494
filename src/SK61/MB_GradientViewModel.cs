/*
 * Exposes the gradient-effect speed stored in NavigationViewModel.Instance.mixButtom.gradient and
 * queues it in the active connection's HID send buffer. OPEN, sent from LoadedCmd_Execute, calls
 * PageThreadInit once, sets mre, writes 0x04 to MB_Mode and enables the page; CLOSE resets mre and
 * disables it. PageThread_Proc writes one five-byte row per call and advances the ring index.
 */
using System;

namespace RenraDex.Keyboard.SK61
{
    public class MB_GradientViewModel : Helpers.ViewModelBase
    {
        static MB_GradientViewModel _instance = null;
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_GradientViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Speed is stored as ushort, so only the low 16 bits survive the cast and 65537 becomes 1.
        /// newTaskID is bumped only when the value changes.
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.gradient.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)value;
                    this.newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // The numeric value of OPEN is passed as a string. A number that is not a named
            // MB_GradientPageCmd falls through to default.
            this.PageCmd.Execute(((Int32)MB_GradientPageCmd.OPEN).ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case. A non-string parameter or an unknown name throws before any
            // case runs.
            switch ((MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (String)parameter, true))
            {
                case MB_GradientPageCmd.OPEN:
                    // Checking tPage keeps repeated OPENs from calling PageThreadInit a second
                    // time.
                    if (this.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();
                    NavigationViewModel.Instance.MB_Mode = 0x04;
                    this.newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MB_GradientPageCmd.CLOSE:
                    this.mre.Reset();
                    this.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Skipped while conn_index is -1. It writes columns 0 to 4 only: two fixed bytes,
        /// mixButtom.mode at column 2, and the speed little-endian, so 1000 (0x03E8) goes out as
        /// 0xE8 then 0x03. It then moves writeAddr on, wrapping from 511 to 0.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)this.GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.GradientSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
