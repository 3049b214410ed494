/*
 * Binds the normally-on effect's colour and custom-colour flag to the normally entry of
 * NavigationViewModel.Instance.mixCircle, with no speed setting, and bumps newTaskID when they
 * change. Open runs PageThreadInit once, sets mre, makes NORMALLY the shared MC_Mode and enables
 * the page. Close resets mre and disables the page. PageThread_Proc writes a colour-only row into
 * the selected connection's HID send buffer and advances its write index around 512 rows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenraDex.Helpers;
using System.Windows.Media;

namespace RenraDex.Keyboard.M96F
{
    public class MC_NormallyViewModel : ViewModelBase
    {
        private static MC_NormallyViewModel _instance = null;
        /// <summary>
        /// Created on first access and returned from then on, unless the setter assigns a different
        /// instance.
        /// </summary>
        public static MC_NormallyViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_NormallyViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }


        /// <summary>
        /// 颜色
        /// </summary>
        public System.Windows.Media.SolidColorBrush NormallyColor
        {
            get
            {
                // Each read returns a fresh opaque brush built from the stored R, G and B.
                return new System.Windows.Media.SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r,
                    NavigationViewModel.Instance.mixCircle.normally.g,
                    NavigationViewModel.Instance.mixCircle.normally.b));
            }
            set
            {
                // Only the three colour channels are compared, so a brush differing just in alpha
                // is ignored. A null brush throws at value.Color.
                if (NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R
                    || NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G
                    || NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;

                    // This page alone among the mode pages calls OnPropertyChanged after storing
                    // the colour. It runs only when a channel actually changed.
                    OnPropertyChanged("NormallyColor");
                }
            }
        }

        /// <summary>
        /// 是否自定义颜色
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.normally.isCustomRGB;
            }
            set
            {
                // The flag is stored and newTaskID bumped even if the byte is unchanged.
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
                newTaskID++;
            }
        }


        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load goes through PageCmd with "Open", parsed case-insensitively to OPEN.
            PageCmd.Execute("Open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Input must be a string naming an MC_NormallyPageCmd member. Otherwise the cast or
            // Enum.Parse throws before the switch.
            MC_NormallyPageCmd type = (MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true);
            switch (type)
            {
                case MC_NormallyPageCmd.OPEN:
                    {
                        // tPage survives Close, so PageThreadInit runs only on the first Open.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();


                        // The last mode page opened overwrites this shared mode value.
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MC_NormallyPageCmd.CLOSE:
                    {
                        // Close leaves tPage and the stored colour in place; only mre and
                        // IsEnabled change.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // conn_index -1 stands for no selected connection, and the row is then skipped.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 and 1 are 8 and 11 as on the other mode pages, and byte 3 is this mode's
                // value, 7. Bytes 4 and 5, used for speed elsewhere, are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 7;


                // Bytes 8 to 11 hold the custom flag and then R, G and B, each from a newly built
                // brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;
                // Advancing after the row is complete, then taking modulo 512, makes the send
                // buffer a ring: row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
