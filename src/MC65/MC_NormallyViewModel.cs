/*
 * Connects the page for the normally effect, which has a color and a custom-RGB flag but no speed,
 * to the send buffer of the active connection. Its values are stored in
 * NavigationViewModel.Instance.mixCircle.normally, not in this class. Changes increment newTaskID.
 * OPEN, which also runs on load, creates the page thread on first use, sets mre and sets MC_Mode
 * to normally. CLOSE resets mre. PageThread_Proc writes the mode, flag and color into one buffer
 * row.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MC_NormallyViewModel : Helpers.ViewModelBase
    {
        private static MC_NormallyViewModel _Instance = null;
        /// <summary>
        /// Built on first get without locking. A null assignment causes a rebuild on the next get.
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
        /// Getter returns a new opaque brush each call. Setter compares only RGB and throws on
        /// null.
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
                    // This color setter also raises NotifyChanged for NormallyColor after a real
                    // change, which the other effect views do not.
                    NotifyChanged("NormallyColor");
                }
            }
        }
        /// <summary>
        /// Increments newTaskID even when the same flag value is set again.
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
        /// Load goes through the same OPEN command as an explicit open.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MC_NormallyPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse. An unrecognized name throws ArgumentException, and a
            // non-string parameter fails the cast.
            switch ((MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true))
            {
                case MC_NormallyPageCmd.OPEN:
                    // The thread is created once and reused by every later OPEN.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_NormallyPageCmd.CLOSE:
                    // Thread and MC_Mode are kept as they are. Only mre and IsEnabled change.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // -1 means no connection, so no row is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Slots 2 and 4 to 7 are not written here, since this effect has no speed, and
                // keep whatever the row held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xb;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.NORMALLY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // NormallyColor builds a new brush on each of these three reads.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;
                // Step to the next row, wrapping 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
