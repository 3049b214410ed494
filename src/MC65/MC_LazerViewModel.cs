/*
 * Binds the lazer effect's speed, color and custom-RGB flag to a WPF page and queues them as one
 * send-buffer row. The properties have no fields of their own: they read and write
 * NavigationViewModel.Instance.mixCircle.lazer, and changes increment newTaskID. OPEN, which is
 * also issued on load, creates the page thread on first use, sets mre and puts MC_Mode into lazer
 * mode. CLOSE resets mre. PageThread_Proc copies the current values into the active connection's
 * buffer.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MC_LazerViewModel : Helpers.ViewModelBase
    {
        private static MC_LazerViewModel _Instance = null;
        /// <summary>
        /// Lazy shared instance with no lock. Assigning null makes the next get build a new one.
        /// </summary>
        public static MC_LazerViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_LazerViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        /// <summary>
        /// The int is narrowed to UInt16, so 65537 stores 1. An equal value is not written and
        /// leaves newTaskID alone.
        /// </summary>
        public int LazerSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.lazer.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.lazer.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.lazer.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// The getter builds a new brush from r, g and b on every call, always at full opacity. The
        /// setter ignores alpha and throws on a null brush.
        /// </summary>
        public SolidColorBrush LazerColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.lazer.r, NavigationViewModel.Instance.mixCircle.lazer.g, NavigationViewModel.Instance.mixCircle.lazer.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.lazer.r != value.Color.R || NavigationViewModel.Instance.mixCircle.lazer.g != value.Color.G || NavigationViewModel.Instance.mixCircle.lazer.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.lazer.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.lazer.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.lazer.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Bumps newTaskID on every set, including a repeat of the current value.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.lazer.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixCircle.lazer.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// Reuses the OPEN command path so that loading and opening the page do the same setup.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MC_LazerPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse is case-insensitive. An unknown name throws ArgumentException, and a
            // non-string parameter throws on the cast.
            switch ((MC_LazerPageCmd)Enum.Parse(typeof(MC_LazerPageCmd), (string)parameter, true))
            {
                case MC_LazerPageCmd.OPEN:
                    // Creates the page thread only the first time. Later opens just set mre again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.LAZER;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_LazerPageCmd.CLOSE:
                    // Only mre and IsEnabled change here. The thread and MC_Mode stay as they are.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // -1 marks no active connection, and the row is skipped.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Writes one row at writeAddr. Slots 2, 6 and 7 are left as they were.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xb;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.LAZER;
                // Little-endian speed: 1000 (0x03E8) gives 0xE8 in slot 4 and 0x03 in slot 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LazerSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((LazerSpeed) >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Every LazerColor read constructs a brush, one per channel here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LazerColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LazerColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LazerColor.Color.B;
                // The modulo wraps the row index, so after row 511 the next write goes to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
