/*
 * Routes the breath effect's speed, colour and custom-RGB flag to
 * NavigationViewModel.Instance.mixCircle.breath, so every property reads and writes that shared
 * state directly. Setters that change stored values increment newTaskID. OPEN creates the page
 * thread once, sets mre, selects BREATH as MC_Mode and enables the page, and CLOSE resets mre and
 * disables it. With a device connected, PageThread_Proc fills the current slot of the device's
 * 512-slot send buffer with mode, speed, flag and colour, then advances the index.
 */
using System.Windows.Media;

namespace RenraDex.Keyboard.M96F
{
    public class MC_BreathViewModel : Helpers.ViewModelBase
    {
        #region PUBLIC_FIELDS
        /// <summary>
        /// Stays null until Instance is first read, or after Instance is set to null.
        /// </summary>
        private static MC_BreathViewModel _Instance = null;
        /// <summary>
        /// The first get creates the object, and later gets reuse it until the setter replaces it.
        /// </summary>
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_BreathViewModel();
                }
                return _Instance;
            }
            set => _Instance = value;
        }
        //自定义配置
        public int BreathSpeed
        {
            // The getter widens the stored ushort, so it yields 0 to 65535.
            get => NavigationViewModel.Instance.mixCircle.breath.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    // Only the low 16 bits survive the cast, so 65540 is stored as 4.
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (ushort)value;
                    // A repeated value does not move newTaskID; only a real change does.
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush BreathColor
        {
            // Every read creates a new opaque brush from r, g and b, with alpha fixed at 255 by
            // FromRgb.
            get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r, NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b));
            set
            {
                // Only RGB is compared and copied, so the alpha of the incoming brush is dropped;
                // passing null throws when Color is read.
                if (NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R
                    || NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G
                    || NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.breath.isCustomRGB;
            set
            {
                // The flag is stored and newTaskID incremented on every set, whether or not the
                // value changed.
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends OPEN as a numeric string, so the page load goes through the same switch as an
            // explicit OPEN.
            this.PageCmd.Execute("" + (int)MC_BreathPageCmd.OPEN);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // A cast failure is thrown for a parameter that is not a string, and an unmatched name
            // is thrown by Enum.Parse, which ignores case.
            switch ((MC_BreathPageCmd)System.Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true))
            {
                case MC_BreathPageCmd.OPEN:
                    //此PAGE与整个应用程序生命周期相同
                    if (this.tPage == null)
                    {
                        // The page thread is created only when tPage is still null, so later opens
                        // reuse it.
                        this.PageThreadInit(30);
                    }
                    // mre is set on OPEN and reset on CLOSE.
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.BREATH;
                    // Changing MC_Mode increments newTaskID even when the breath settings are
                    // unchanged.
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MC_BreathPageCmd.CLOSE:
                    //此PAGE被关闭不编制OFF
                    mre.Reset();
                    // Closing queues nothing and keeps MC_Mode and the breath values.
                    this.IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // With conn_index at -1 there is no target device, and the method returns without
            // writing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills row writeAddr of sendBuf.data; bytes 2, 6 and 7 are left as the slot
                // already had them.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.BREATH;
                // Split little-endian: 258 (0x0102) puts 0x02 in byte 4 and 0x01 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);
                // The flag goes in byte 8, and the three colour channels follow in bytes 9 to 11.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;
                // The index moves on one slot and wraps at 512, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
