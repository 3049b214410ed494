
/*
 * Binds the wave effect's speed, custom-colour flag and RGB colour, all kept in
 * NavigationViewModel.Instance.mixButtom.wave, and packs them into records in the active
 * connection's HID send buffer. The colour is shown as a WPF SolidColorBrush built from the stored
 * r, g and b bytes. Colour writes are accepted only while the page is enabled. OPEN runs
 * PageThreadInit on first use, calls mre.Set, selects WAVE as MB_Mode and bumps newTaskID. CLOSE
 * calls mre.Reset and disables the page.
 */
namespace RenraDex.Keyboard.Mix64
{
    public class MB_WaveViewModel : Helpers.ViewModelBase
    {
        private static MB_WaveViewModel _Instance;
        /// <summary>
        /// The instance is created on the first read. The setter can replace it, and later reads
        /// then see the new object.
        /// </summary>
        public static MB_WaveViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_WaveViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        /// <summary>
        /// Exposes wave.speed1 as an int. The unchecked ushort cast keeps the low 16 bits, so 65537
        /// stores 1. newTaskID moves only on a real change.
        /// </summary>
        public int WaveSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wave.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wave.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wave.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Every get returns a new brush from the stored bytes, and FromRgb fixes alpha at 255. The
        /// stored bytes, not a cached brush, are the only source of the colour.
        /// </summary>
        public System.Windows.Media.SolidColorBrush WaveColor
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.wave.r,
                                                                                                NavigationViewModel.Instance.mixButtom.wave.g,
                                                                                                NavigationViewModel.Instance.mixButtom.wave.b));
            }
            set
            {
                // While the page is closed, IsEnabled is false and incoming colours are dropped
                // without being stored.
                if (IsEnabled)
                {
                    // The incoming alpha is never stored. The store and the newTaskID bump happen
                    // only when at least one of R, G or B differs.
                    if ((NavigationViewModel.Instance.mixButtom.wave.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.wave.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.wave.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.wave.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wave.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wave.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        /// <summary>
        /// Unlike WaveColor, this setter stores the value and bumps newTaskID on every set, even
        /// for an equal value or while the page is closed.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wave.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.wave.isCustomRGB = value;
                newTaskID++;
            }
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
            // The case-insensitive parse accepts "open" or "OPEN". A null, non-string or unknown
            // parameter throws before the switch.
            MB_WavePageCmd cmdCase = (MB_WavePageCmd)System.Enum.Parse(typeof(MB_WavePageCmd), (string)parameter, true);
            switch (cmdCase)
            {
                case MB_WavePageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null. Reopening reuses the earlier
                    // setup and just calls mre.Set.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.WAVE;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_WavePageCmd.CLOSE:
                    // CLOSE leaves the wave settings and MB_Mode in place.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // When conn_index is -1, no row is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is the WAVE constant itself, whereas the star, stream and wind pages send
                // mixButtom.mode in this byte.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)MB_MODE_CMD.WAVE;
                // WaveSpeed goes out low byte first. 1000 (0x03E8) gives byte 4 = 0xE8 and byte 5
                // = 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WaveSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WaveSpeed>>8);
                // Byte 8 is the custom-colour flag, and bytes 9 to 11 carry R, G and B. Each
                // WaveColor read builds a fresh brush from the same stored bytes, so the three
                // reads agree unless wave.r, g or b change in between.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WaveColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WaveColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WaveColor.Color.B;
                // The row index advances and wraps at 512, so a write at 511 is followed by one at
                // row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
