/*
 * Edits the color and custom-color flag of one lighting effect kept in
 * NavigationViewModel.Instance.mixCircle.normally, and packs them into rows for the active
 * connection. Both properties read and write that shared record directly and increment newTaskID.
 * OPEN, issued when the page loads, calls PageThreadInit once, sets mre, sets MC_Mode to 0x07 and
 * enables the page. CLOSE resets mre and disables the page. PageThread_Proc writes the values into
 * the next row of the send buffer and then advances its index.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.Mix96
{
    public class MC_NormallyViewModel : Helpers.ViewModelBase
    {
        private static MC_NormallyViewModel _instance;

        /// <summary>
        /// Lazily created with no locking. Setting null causes a new instance on the next read.
        /// </summary>
        public static MC_NormallyViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MC_NormallyViewModel();
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// Every read builds a new opaque brush from r, g and b. The setter expects a non-null
        /// brush, copies only its RGB channels, and bumps newTaskID only if one differs.
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r, NavigationViewModel.Instance.mixCircle.normally.g, NavigationViewModel.Instance.mixCircle.normally.b)); }
            set
            {
                if ((NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R) || (NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G) || (NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// This increments newTaskID on every assignment, even when the value is the same.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.normally.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(@"OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter is cast to string and parsed ignoring case. A name outside
            // MC_NormallyPageCmd throws ArgumentException.
            MC_NormallyPageCmd myCmd = (MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true);
            switch (myCmd)
            {
                case MC_NormallyPageCmd.OPEN:
                    // Because of the tPage check, PageThreadInit(30) is called only on the first
                    // OPEN.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // This equals the constant that PageThread_Proc writes at byte 3.
                    NavigationViewModel.Instance.MC_Mode = 0x07;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MC_NormallyPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is written while conn_index is -1. This effect has no speed, so bytes 4 to
            // 7, like byte 2, keep whatever the row held. Bytes 0, 1 and 3 are fixed, 8 holds the
            // flag, and 9 to 11 hold RGB.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x07;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each of these three reads builds its own brush from the shared r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;
                // The index advances after the row is filled. The modulo reuses the 512 rows as a
                // ring, so 511 is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
