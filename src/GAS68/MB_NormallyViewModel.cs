/*
 * Keeps an RGB color and a custom-color flag for the NORMALLY value of MB_MODE_CMD, and turns them
 * into rows of a device send buffer. Both values live in the shared
 * NavigationViewModel.Instance.mixButtom.normally state rather than in fields here, and their
 * setters increment newTaskID. An OPEN page command starts the inherited page thread once,
 * unblocks it and selects NORMALLY in MB_Mode; CLOSE only blocks the thread. PageThread_Proc then
 * writes one row with the mode, the flag and the three color bytes into the ring buffer of the
 * connection picked by conn_index.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.GAS68
{
    public class MB_NormallyViewModel : ViewModelBase
    {
        #region Singleton
        private static MB_NormallyViewModel _Instance;
        /// <summary>
        /// Created lazily on the first read. The public setter can replace the instance, and if it
        /// is set to null the next read creates a new one.
        /// </summary>
        static public MB_NormallyViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_NormallyViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }
        #endregion

        /// <summary>
        /// Backed by the r, g and b bytes of mixButtom.normally. Alpha is not stored, so any alpha
        /// given on set is lost and the getter returns an opaque color.
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            set
            {
                // Compares each channel, so setting an equal color (255,0,0 over a stored 255,0,0)
                // neither bumps newTaskID nor raises a change. A null brush throws here, because
                // value.Color is read first.
                if (NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    // Counts the change; OPEN increments the same counter.
                    ++newTaskID;
                    OnPropertyChanged(nameof(NormallyColor));
                }
            }
            get
            {
                // Builds a new brush on every read. PageThread_Proc reads it three times, once for
                // each channel.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r, NavigationViewModel.Instance.mixButtom.normally.g, NavigationViewModel.Instance.mixButtom.normally.b));
            }
        }
        /// <summary>
        /// Copied unchanged into byte 7 of each row. Unlike NormallyColor, every set increments
        /// newTaskID even when the value is the same, and no property change is raised.
        /// </summary>
        public byte IsCustomRGB
        {
            set
            {
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                ++newTaskID;
                
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends OPEN through the page command, so loading the page starts its thread and
            // selects this mode.
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "open" also matches. A string that names no member
            // throws, and a parameter that is not a string fails the cast.
            switch ((MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true))
            {
                case MB_NormallyPageCmd.OPEN:
                    // Only the first OPEN creates the thread; after a CLOSE, the kept thread is
                    // just unblocked again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();                  /* 允许该页面的thread开始工作 */
                    // This value becomes byte 2 of every row this page writes.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                    ++newTaskID;
                    IsEnabled = true;
                    break;
                case MB_NormallyPageCmd.CLOSE:
                    // MB_Mode is left as it is, so it still names this page until another page
                    // opens.
                    mre.Reset();                /* 禁止该页面的thread开始工作 */
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // -1 means no connection is selected, and then no row is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills row writeAddr of the two-dimensional send buffer. Bytes 0 and 1 are fixed,
                // and byte 2 is MB_Mode cast to byte. Bytes 3 to 6 are not written, so they keep
                // whatever that row held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)NavigationViewModel.Instance.MB_Mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.B;
                // Moves to the next row and wraps it into 0..511: 511 becomes 512 and then 0, so
                // the rows are reused as a ring of 512.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
