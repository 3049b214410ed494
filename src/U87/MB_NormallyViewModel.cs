/*
 * Backs the Normally lighting page: NormallyColor and IsCustomRGB read and write
 * NavigationViewModel.Instance.mixButtom.normally directly, and each stored change increments
 * newTaskID. LoadedCmd_Execute issues OPEN through PageCmd. OPEN starts the page thread on first
 * use, sets mre, stores MB_MODE_CMD.NORMALLY in the shared MB_Mode and enables the page; CLOSE
 * resets mre and disables it. PageThread_Proc copies the flag and colour into the next row of the
 * connected device's send buffer.
 */
using System;
using System.Windows.Media;
using System.Windows.Input;
using RenraDex.Helpers;
using System.Windows;
using System.Windows.Media.Effects;

namespace RenraDex.Keyboard.U87
{
    public class MB_NormallyViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created on the first read; the setter may swap in another instance.
        /// </summary>
        private static MB_NormallyViewModel _instance;
        public static MB_NormallyViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_NormallyViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        #region 属性

        /// <summary>
        /// 颜色
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get
            {
                // Each read builds a new brush from the three stored bytes, with alpha fixed at
                // 255.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r, NavigationViewModel.Instance.mixButtom.normally.g, NavigationViewModel.Instance.mixButtom.normally.b));
            }
            set
            {
                // There is no IsEnabled check here, unlike the Moba, Rain, Ripple and Roll colour
                // setters, so a colour assigned while the page is closed is still stored and
                // counted. Only changed RGB values reach the store, and alpha is ignored.
                if ((NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    newTaskID++;
                    // Announces the change (DataStorage is this page's notifier form).
                    DataStorage("N3004");
                }
            }
        }

        /// <summary>
        /// 自定义颜色
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB;
            }
            set
            {
                // Stored and counted even when the value equals the current one.
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

        /// <summary>
        /// Forwards the name unchanged to OnPropertyChanged; NormallyColor passes N3004, so
        /// listeners receive that string rather than the property name.
        /// </summary>
        private void DataStorage(string propertyName) => OnPropertyChanged(propertyName);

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
            // Case-insensitive parse of the command string; a non-string parameter fails the cast,
            // and an unknown name makes Enum.Parse throw.
            switch ((MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true))
            {
                case MB_NormallyPageCmd.OPEN:
                    {
                        // The thread is built once with argument 30 and kept; reopening only sets
                        // mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        // Mode first, then newTaskID, then IsEnabled, so the page counts as open
                        // only after both shared values are updated.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;    //模式
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_NormallyPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 queues nothing; otherwise the row at writeAddr is filled, with 8
            // and 5 in bytes 0 and 1 as on the other effect pages.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 is this page's constant 2, not read from the shared MB_Mode. Bytes 3 to 7
                // are not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 2;    //模式
                // Byte 8 carries the flag and bytes 9 to 11 the red, green and blue read back
                // through NormallyColor, which builds a new brush for each channel.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;    //是否自定义颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;    //颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;    //颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;    //颜色
                // Wraps at 512: from 511 the index goes to 512 and then to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
