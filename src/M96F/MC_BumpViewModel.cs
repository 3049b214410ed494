/*
 * Reads and writes the bump effect's speed, colour and custom-RGB flag directly in
 * NavigationViewModel's shared mixCircle data, incrementing newTaskID when a setter stores
 * something. The OPEN command creates the page thread on first use, sets mre, puts BUMP in MC_Mode
 * and enables the page, and CLOSE resets mre and disables it. While a device is connected, each
 * PageThread_Proc call writes one packet into the current slot of that device's 512-slot send
 * buffer and moves the write index on.
 */
using System.Windows.Media;

namespace RenraDex.Keyboard.M96F
{
    /// <summary>
    /// Settings page for the bump effect, stored in mixCircle.bump. The mode sent for it is
    /// MC_MODE_CMD.BUMP.
    /// </summary>
    public class MC_BumpViewModel : Helpers.ViewModelBase
    {
        #region PUBLIC_FIELDS
        /// <summary>
        /// Null until first use of Instance, or after Instance is assigned null.
        /// </summary>
        private static MC_BumpViewModel _Instance = null;
        /// <summary>
        /// The first read creates the shared view model, and later reads return it until the setter
        /// swaps it.
        /// </summary>
        public static MC_BumpViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_BumpViewModel();
                }
                return _Instance;
            }
            set => _Instance = value;
        }
        //自定义配置
        public int BumpSpeed
        {
            // Widened from a ushort, so the result is always 0 to 65535.
            get => NavigationViewModel.Instance.mixCircle.bump.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.bump.speed1 != value)
                {
                    // The cast drops all but the low 16 bits, so 70000 is kept as 4464.
                    NavigationViewModel.Instance.mixCircle.bump.speed1 = (ushort)value;
                    // newTaskID moves only when the stored speed differs from the new one.
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush BumpColor
        {
            // Each read yields a new brush with alpha 255, built from the stored channels.
            get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.bump.r, NavigationViewModel.Instance.mixCircle.bump.g, NavigationViewModel.Instance.mixCircle.bump.b));
            set
            {
                // The incoming alpha is ignored and only R, G and B are compared and stored; a
                // null brush throws on value.Color.
                if (NavigationViewModel.Instance.mixCircle.bump.r != value.Color.R
                    || NavigationViewModel.Instance.mixCircle.bump.g != value.Color.G
                    || NavigationViewModel.Instance.mixCircle.bump.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.bump.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.bump.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.bump.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.bump.isCustomRGB;
            set
            {
                // Stored and counted on every set, including when the flag already holds that
                // value.
                NavigationViewModel.Instance.mixCircle.bump.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

        public override void LoadedCmd_Execute(object parameter)
        {
            // The numeric text of OPEN is parsed back into the enum by PageCmd_Execute.
            this.PageCmd.Execute("" + (int)MC_BumpPageCmd.OPEN);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The cast requires a string, and Enum.Parse ignores case but throws on a name it does
            // not know.
            switch ((MC_BumpPageCmd)System.Enum.Parse(typeof(MC_BumpPageCmd), (string)parameter, true))
            {
                case MC_BumpPageCmd.OPEN:
                    //此PAGE与整个应用程序生命周期相同
                    if (this.tPage == null)
                    {
                        // Created once; later opens find tPage already set and reuse the thread.
                        this.PageThreadInit(30);
                    }
                    // mre is set here and reset by CLOSE.
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.BUMP;
                    // Selecting BUMP increments newTaskID even when no stored setting changed.
                    newTaskID++;

                    this.IsEnabled = true;
                    break;
                case MC_BumpPageCmd.CLOSE:
                    //此PAGE被关闭不编制OFF
                    mre.Reset();
                    // CLOSE queues nothing and keeps MC_Mode and the bump values as they are.
                    this.IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // Writes only when a device is selected, that is, when conn_index is not -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Targets row writeAddr of the [slot, byte] array; bytes 2, 6 and 7 keep what the
                // slot held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.BUMP;
                // Speed 600 (0x0258) becomes 0x58 in byte 4 and 0x02 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BumpSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BumpSpeed >> 8);
                // Byte 8 holds the custom-RGB flag, and bytes 9 to 11 hold R, G and B read from
                // fresh brushes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BumpColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BumpColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BumpColor.Color.B;
                // Wrap at 512: after slot 511 the index returns to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
