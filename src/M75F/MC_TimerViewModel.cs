/*
 * Binds the timer effect's speed, colour and custom-colour flag to
 * NavigationViewModel.Instance.mixCircle.timer, and packs them into the active device's send
 * buffer. The setters write straight into that shared record and bump newTaskID on change. OPEN
 * calls PageThreadInit only the first time, sets mre, selects TIMER in MC_Mode and enables the
 * page, while CLOSE resets mre and disables it. PageThread_Proc reads the properties back and
 * fills one row of a 512-row ring per call.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.M75F
{
    public class MC_TimerViewModel : ViewModelBase
    {
        private static MC_TimerViewModel _instance = null;
        /// <summary>
        /// Creates the instance on the first read. The setter can replace it, and after a null the
        /// next read makes a new one.
        /// </summary>
        public static MC_TimerViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_TimerViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        public int TimerSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.timer.speed1;
            }
            set
            {
                // The stored speed is compared with the incoming int before the cast, so equal
                // values do not bump newTaskID.
                if (NavigationViewModel.Instance.mixCircle.timer.speed1 != value)
                {
                    // Only the low 16 bits are kept. For example, 70000 is stored as 4464.
                    NavigationViewModel.Instance.mixCircle.timer.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush TimerColor
        {
            get
            {
                // Each read returns a new brush built from the shared bytes, so editing that brush
                // does not reach mixCircle.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.timer.r, NavigationViewModel.Instance.mixCircle.timer.g, NavigationViewModel.Instance.mixCircle.timer.b));
            }
            set
            {
                // The write happens only when at least one of R, G or B differs. A null value
                // throws on value.Color.
                if (NavigationViewModel.Instance.mixCircle.timer.r != value.Color.R || NavigationViewModel.Instance.mixCircle.timer.g != value.Color.G || NavigationViewModel.Instance.mixCircle.timer.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.timer.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.timer.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.timer.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        // IsCustomRGB 用户自定义编辑
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.timer.isCustomRGB;
            }
            set
            {
                // This setter bumps newTaskID on every assignment, even one that repeats the
                // current flag.
                NavigationViewModel.Instance.mixCircle.timer.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load runs PageCmd with a decoded resource string, which must parse as a
            // MC_TimerPageCmd member.
            PageCmd.Execute(StringResources.Decoder.GetString(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored. A non-string parameter throws InvalidCastException, and an unknown
            // name throws ArgumentException.
            switch ((MC_TimerPageCmd)Enum.Parse(typeof(MC_TimerPageCmd), (string)parameter, true))
            {
                case MC_TimerPageCmd.OPEN:
                    // Because CLOSE keeps tPage, PageThreadInit runs only on the first OPEN; later
                    // OPENs just set mre.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // MC_Mode becomes TIMER and newTaskID is bumped on every OPEN, including
                    // repeats.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.TIMER;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MC_TimerPageCmd.CLOSE:
                    // CLOSE resets only mre and IsEnabled, leaving MC_Mode and tPage untouched.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1, the call writes nothing and writeAddr keeps its value.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)11;
                // Offsets 0, 1 and 3 get fixed bytes, with 10 at offset 3 for this mode. Offsets
                // 2, 6 and 7 are not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)10;
                // The speed is written low byte first. For example, 300 gives 44 at offset 4 and 1
                // at offset 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)TimerSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(TimerSpeed >> 8);
                // The custom flag goes at offset 8, then R, G and B at 9 to 11, each taken from a
                // brush built afresh from the shared bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = TimerColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = TimerColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = TimerColor.Color.B;
                // writeAddr moves to the next row and wraps at 512, so after row 511 the next call
                // overwrites row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
