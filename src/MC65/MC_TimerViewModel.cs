/*
 * Binds the timer effect's speed, color and custom-RGB flag to a WPF page and queues them for the
 * connected device. The values live in NavigationViewModel.Instance.mixCircle.timer, and changes
 * increment newTaskID. OPEN, also issued on load, creates the page thread when tPage is null, sets
 * mre and selects timer mode. CLOSE resets mre. PageThread_Proc writes every current value into
 * one row of the connection's 512-row send buffer.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MC_TimerViewModel : Helpers.ViewModelBase
    {
        private static MC_TimerViewModel _Instance = null;
        /// <summary>
        /// Lazily created, unlocked shared instance. Setting it to null makes the next get build a
        /// new one.
        /// </summary>
        public static MC_TimerViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_TimerViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        /// <summary>
        /// speed1 is a UInt16: assigning 65600 stores 64. Equal values are skipped, so newTaskID
        /// only moves on a real change.
        /// </summary>
        public int TimerSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.timer.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.timer.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.timer.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// The getter builds a fresh opaque brush per call. The setter looks only at R, G and B, so
        /// an alpha-only change is ignored, and a null brush throws.
        /// </summary>
        public SolidColorBrush TimerColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.timer.r, NavigationViewModel.Instance.mixCircle.timer.g, NavigationViewModel.Instance.mixCircle.timer.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.timer.r != value.Color.R || NavigationViewModel.Instance.mixCircle.timer.g != value.Color.G || NavigationViewModel.Instance.mixCircle.timer.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.timer.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.timer.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.timer.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// newTaskID is bumped on every set, even when the flag already had that value.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.timer.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixCircle.timer.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// Routes page load through the OPEN command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MC_TimerPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse is told to ignore case. Other names throw ArgumentException, and a
            // parameter that is not a string fails the cast.
            switch ((MC_TimerPageCmd)Enum.Parse(typeof(MC_TimerPageCmd), (string)parameter, true))
            {
                case MC_TimerPageCmd.OPEN:
                    // The thread is set up once. Later opens only set mre again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.TIMER;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_TimerPageCmd.CLOSE:
                    // The thread and MC_Mode are left in place. Only mre and IsEnabled change.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Skipped when conn_index is -1, meaning no connection.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // One row at writeAddr is filled. Slots 2, 6 and 7 keep whatever was there.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xb;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.TIMER;
                // Low byte first: 1500 (0x05DC) writes 0xDC to slot 4 and 0x05 to slot 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)TimerSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((TimerSpeed) >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // TimerColor constructs a new brush on each of these three reads.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = TimerColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = TimerColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = TimerColor.Color.B;
                // The increment and modulo wrap the row from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
