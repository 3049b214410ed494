/*
 * Exposes the solid color and the custom-RGB flag stored in
 * NavigationViewModel.Instance.mix_buttom.normally. While a device is connected, each page-thread
 * pass writes them into the device's send buffer. OPEN creates the page thread when tPage is null,
 * sets mre and switches MB_Mode to NORMALLY; CLOSE resets mre and disables the page.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public class MB_NormallyViewModel : ViewModelBase
    {
        private static MB_NormallyViewModel m_instance;


        /// <summary>
        /// Lazily created shared instance, with no locking.
        /// </summary>
        public static MB_NormallyViewModel Instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new MB_NormallyViewModel();
                return m_instance;
            }
            set { m_instance = value; }
        }

        /// <summary>
        /// The getter builds a new opaque brush from the stored r, g and b on every read, so two
        /// reads never return the same brush object. The setter compares only the RGB channels and
        /// ignores alpha. On a change it stores all three channels, increments newTaskID and raises
        /// NotifyPropertyChanged. A null value throws when its Color is read.
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_buttom.normally.r, NavigationViewModel.Instance.mix_buttom.normally.g, NavigationViewModel.Instance.mix_buttom.normally.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.normally.r != value.Color.R || NavigationViewModel.Instance.mix_buttom.normally.g != value.Color.G || NavigationViewModel.Instance.mix_buttom.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mix_buttom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mix_buttom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mix_buttom.normally.b = value.Color.B;
                    newTaskID++;

                    NotifyPropertyChanged("NormallyColor");
                }
            }
        }


        /// <summary>
        /// Unlike the other setters, this one writes the value and increments newTaskID even when
        /// the value is unchanged, and it raises no notification.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.normally.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mix_buttom.normally.isCustomRGB = value;
                newTaskID++;
            }
        }


        #region 方法

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Always true, so the page commands are never disabled.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses the command ignoring case; unknown names throw ArgumentException.
            switch ((MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true))
            {
                case MB_NormallyPageCmd.OPEN:
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MB_NormallyPageCmd.CLOSE:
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
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is MB_Mode cast to byte, which OPEN sets to NORMALLY. The other pages
                // send mix_buttom.mode in this byte instead.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)NavigationViewModel.Instance.MB_Mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                // Each NormallyColor read builds a fresh brush, so the three channels come from
                // three separate reads of the shared fields. Bytes 8 to 10 hold R, G and B in that
                // order.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.B;
                // Advance, then wrap at 512, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion
        #endregion
    }
}
