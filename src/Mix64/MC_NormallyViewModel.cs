/*
 * Edits the steady single-colour setting stored in the shared mixCircle settings and queues it for
 * the connected device. NormallyColor and IsCustomRGB keep no state of their own. They read and
 * write NavigationViewModel.Instance.mixCircle.normally, so every view model using that object
 * sees the same values. OPEN starts the page thread the first time it runs, sets mre, records the
 * NORMALLY mode and enables the page, and CLOSE resets mre and disables the page. Each call to
 * PageThread_Proc packs the current flag and colour into one row of the device send buffer.
 */
using RenraDex.Helpers;
using System.Windows.Media;

namespace RenraDex.Keyboard.Mix64
{
    public class MC_NormallyViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created singleton; the public Instance setter lets callers
        /// replace it.
        /// </summary>
        static MC_NormallyViewModel _Instance;
        public static MC_NormallyViewModel Instance
        {
            get { if (_Instance == null) _Instance = new MC_NormallyViewModel(); return _Instance; }
            set { _Instance = value; }
        }


        /// <summary>
        /// Each read builds a new opaque brush from the stored r, g and b bytes, so no brush object
        /// is shared and any alpha in an assigned brush is not kept.
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r, NavigationViewModel.Instance.mixCircle.normally.g, NavigationViewModel.Instance.mixCircle.normally.b));
            }
            set
            {
                // Only a change in a colour channel counts. For example, assigning (10, 20, 30)
                // over a stored (10, 20, 30) skips the store, the newTaskID bump and the change
                // notification.
                if ((NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R)
                    || (NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G)
                    || (NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B)
                    )
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;
                    RaisePropertyChanged("NormallyColor");
                }
            }
        }


        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.normally.isCustomRGB; }
            // Unlike NormallyColor, this setter bumps newTaskID on every assignment, even of the
            // same value, and raises no change notification.
            set { NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value; newTaskID++; }
        }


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
            MC_NormallyPageCmd cmd = (MC_NormallyPageCmd)System.Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MC_NormallyPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so repeated OPENs reuse the
                    // page thread and only set mre again.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    // MC_Mode is shared, so whichever page last ran OPEN leaves its mode there.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MC_NormallyPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // An index of -1 can't address fastConnList, so nothing is queued until a connection
            // index is set.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Each call fills the row picked by writeAddr in the two-dimensional send buffer.
                // Columns 0, 1 and 3 take fixed values, column 8 takes the custom flag, and
                // columns 9 to 11 take red, green and blue.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 7;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each NormallyColor read rebuilds a brush from the stored bytes, and only its
                // channel bytes are copied into the row.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;

                // The position advances and then wraps, so it cycles through rows 0 to 511. From
                // 511 it becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
