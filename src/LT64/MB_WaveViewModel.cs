/*
 * Exposes the wave lighting settings and serialises them into one send-buffer row per
 * PageThread_Proc call. The properties are thin adapters over
 * NavigationViewModel.Instance.mixButtom.wave, converting between int, ushort, byte and brushes.
 * Each stored value bumps newTaskID. OPEN calls PageThreadInit while tPage is null, sets mre,
 * records WAVE as MB_Mode and enables colour input, and CLOSE resets mre and IsEnabled. The record
 * layout matches the rotation one except for the fixed value in byte 2.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT64
{
    public class MB_WaveViewModel : Helpers.ViewModelBase
    {
        #region Singleton
        /// <summary>
        /// Remains null until the first read of Instance.
        /// </summary>
        static MB_WaveViewModel instance;
        /// <summary>
        /// Replaceable through the setter; assigning null makes the next get create a new instance.
        /// </summary>
        public static MB_WaveViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_WaveViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }

        }
        #endregion

        #region INPC Property

        /// <summary>
        /// Stored as the ushort speed1, so valid reads span 0 to 65535.
        /// </summary>
        public int WaveSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.wave.speed1; }
            set
            {
                // No write and no counter bump when the value is unchanged.
                if (NavigationViewModel.Instance.mixButtom.wave.speed1 != value)
                {
                    // The narrowing cast wraps out-of-range input, so 65537 is stored as 1.
                    NavigationViewModel.Instance.mixButtom.wave.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush WaveColor
        {
            // Returns a new opaque brush on each read; the stored bytes change only through the
            // setter.
            get { return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.wave.r, NavigationViewModel.Instance.mixButtom.wave.g, NavigationViewModel.Instance.mixButtom.wave.b)); }
            set {
                // While disabled, assignments are discarded without storing anything.
                if (IsEnabled)
                {
                    // Alpha is not compared, so only an RGB difference is stored and counted.
                    if (NavigationViewModel.Instance.mixButtom.wave.r != value.Color.R || NavigationViewModel.Instance.mixButtom.wave.g != value.Color.G || NavigationViewModel.Instance.mixButtom.wave.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.wave.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wave.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wave.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.wave.isCustomRGB; }
            set
            {
                // Stored and counted even when equal to the current flag.
                NavigationViewModel.Instance.mixButtom.wave.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion

        #region ICommand

        public override void LoadedCmd_Execute(object parameter)
        {
            // Runs PageCmd with a fixed string, so loading goes through the same parsing as other
            // page commands.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case; a null, non-string or unrecognised parameter throws before any
            // case runs.
            switch ((MB_WavePageCmd)Enum.Parse(typeof(MB_WavePageCmd), (string)parameter, true))
            {
                case MB_WavePageCmd.OPEN:
                    // Once tPage is non-null, OPEN skips PageThreadInit and keeps what exists.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // The last opened mode page decides MB_Mode, since each writes its own value
                    // here.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WAVE;
                    // Bumped on every OPEN, not only after edits.
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_WavePageCmd.CLOSE:
                    // Stored wave values and MB_Mode stay as they are on CLOSE.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        #endregion

        #region ICommand

        /// <summary>
        /// Writes bytes 0 to 2, 4, 5 and 8 to 11 of the row at writeAddr; bytes 3, 6 and 7 keep old
        /// contents.
        /// </summary>
        public override void PageThread_Proc()
        {
            // When conn_index is -1, nothing is written or advanced.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 is a constant here, unlike the records that copy mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 10;
                // Low byte first: a speed of 258 (0x102) writes 2 to byte 4 and 1 to byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WaveSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((WaveSpeed) >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each channel read creates a separate brush from the same stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WaveColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WaveColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WaveColor.Color.B;
                // Advances after the whole row is filled, then wraps at 512, so 511 is followed by
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
