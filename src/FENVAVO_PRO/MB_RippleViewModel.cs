/*
 * Drives the ripple page. OPEN creates the page thread when tPage is null, sets mre and switches
 * MB_Mode to RIPPLE. While a device is connected, each page-thread pass writes a three-byte header
 * into the next slot of the send buffer. CLOSE resets mre and disables the page.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public class MB_RippleViewModel : ViewModelBase
    {
        private static MB_RippleViewModel m_instance;


        public static MB_RippleViewModel Instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new MB_RippleViewModel();
                return m_instance;
            }
            set { m_instance = value; }
        }


        /// <summary>
        /// Fixed at 1, with no setter and no backing field. PageThread_Proc does not send it.
        /// </summary>
        public int RippleSpeed
        {
            get
            {
                return 1;
            }
        }
        #region 方法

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
            switch ((MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true))
            {
                // Same OPEN sequence as the other pages; PageThreadInit is skipped whenever tPage
                // is already non-null.
                case MB_RipplePageCmd.OPEN:
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RIPPLE;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MB_RipplePageCmd.CLOSE:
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
            // Writes only bytes 0 to 2 of the slot. Later bytes in that slot keep whatever any
            // page last wrote there, since all pages write into the same connection's send buffer.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mix_buttom.mode;
                // Advance, then wrap at 512, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion
        #endregion
    }
}
