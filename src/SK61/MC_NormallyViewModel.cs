/*
 * Keeps a fixed colour and a custom-colour flag in
 * NavigationViewModel.Instance.mixCircle.normally, and changing either bumps newTaskID. OPEN
 * creates the page thread the first time through PageThreadInit(30), sets mre and makes MC_Mode
 * NORMALLY, and CLOSE resets mre. While a connection index is set, PageThread_Proc copies the flag
 * and colour into the current row of the device's send buffer and advances the write position
 * modulo 512. Unlike the breath, gradient, star and stream records, this record carries no speed.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK61
{
    public class MC_NormallyViewModel : Helpers.ViewModelBase
    {
        private static MC_NormallyViewModel _Instance;
        /// <summary>
        /// Created on first read. Assigning replaces it, and assigning null makes the next read
        /// build a fresh one.
        /// </summary>
        public static MC_NormallyViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_NormallyViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Each read returns a new brush whose alpha Color.FromRgb fixes at 255. The setter ignores
        /// incoming alpha, so an alpha-only change does nothing, and a null brush throws on its
        /// Color.
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r, NavigationViewModel.Instance.mixCircle.normally.g, NavigationViewModel.Instance.mixCircle.normally.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R || NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G || NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;
                    // Raised after the channels are stored, so a listener reading NormallyColor
                    // sees the new colour. Of the two setters, only this one raises a
                    // notification.
                    OnPropertyChanged(vr.tr("20778"));
                }
            }
        }

        /// <summary>
        /// No equality check, so repeating the current flag still bumps newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.normally.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Routes the vr.tr command text through PageCmd to the parser below.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(vr.tr("16800"));
            return;
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored. Null, non-string or unmatched text throws, and members other than
            // OPEN and CLOSE do nothing.
            MC_NormallyPageCmd cmd = (MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_NormallyPageCmd.OPEN:
                    // The thread is made once. Reopening only sets mre again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_NormallyPageCmd.CLOSE:
                    // tPage survives CLOSE, so the next OPEN skips PageThreadInit.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Returns at once while conn_index is -1. The row gets 8 and 11 at offsets 0 and 1, 7 at
        /// offset 3, the flag at 8 and red, green, blue at 9, 10 and 11. Offsets 2 and 4 to 7 are
        /// not written.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 7;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each of the three NormallyColor reads builds its own brush from the channels
                // stored at that moment.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;

                // Advances and wraps the write position at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512;
            }
        }

    }
}
