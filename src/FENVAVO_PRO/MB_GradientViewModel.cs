/*
 * Exposes the gradient speed from NavigationViewModel.Instance.mix_buttom.gradient. While a device
 * is connected, each page-thread pass writes the speed into the device's send buffer. OPEN creates
 * the page thread when tPage is null, sets mre and switches MB_Mode to GRADIENT; CLOSE resets mre
 * and disables the page.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public class MB_GradientViewModel : ViewModelBase
    {
        private static MB_GradientViewModel m_instance;


        /// <summary>
        /// Lazily created shared instance, with no locking; assigning Instance replaces it.
        /// </summary>
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new MB_GradientViewModel();
                return m_instance;
            }
            set { m_instance = value; }
        }


        /// <summary>
        /// Typed int over the ushort speed1 field. The setter compares before casting, then casts
        /// unchecked, so 70000 is stored as 4464 and -1 as 65535. Unlike the eq page, nothing is
        /// copied into the connection entry.
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.gradient.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #region 方法

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Always true, so OPEN and CLOSE can run at any time.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses the command ignoring case; an unknown command string throws
            // ArgumentException.
            switch ((MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true))
            {
                case MB_GradientPageCmd.OPEN:
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MB_GradientPageCmd.CLOSE:
                    mre.Reset();
                    this.IsEnabled = false;
                    break;
                default:
                    break;


            }

        }
        #region IPageVM
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Same header as the other pages: 0x08, then 0x05, then the mix_buttom mode byte.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;//fix
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mix_buttom.mode;
                // The speed goes low byte first. For example, 300 is 0x012C, so byte 3 gets 0x2C
                // (44) and byte 4 gets 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(GradientSpeed >> 8);
                // Advance, then wrap at 512, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion
        #endregion
    }
}
