/*
 * Keeps the rain lighting settings in NavigationViewModel.Instance.mixButtom.rain and queues them
 * for the connected device. Speed, colour and the custom-colour flag read and write that shared
 * record, and each accepted change increments newTaskID. OPEN creates the page thread once, sets
 * mre, stores RAIN as MB_Mode and enables colour edits; CLOSE resets mre and disables them.
 * PageThread_Proc writes a header, the speed, the flag and RGB into the current send-buffer row,
 * then advances the 512-row write position.
 */
namespace RenraDex.Keyboard.LT64
{
    public class MB_RainViewModel : Helpers.ViewModelBase
    {
        static MB_RainViewModel _Instance;
        /// <summary>
        /// Created lazily on first get; the setter swaps the shared instance.
        /// </summary>
        public static MB_RainViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_RainViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Stored as ushort speed1, and the setter does nothing when the new value equals the
        /// stored one.
        /// </summary>
        public int RainSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.rain.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.rain.speed1 != value)
                {
                    // The narrowing cast keeps the low 16 bits, so 65536 is stored as 0.
                    NavigationViewModel.Instance.mixButtom.rain.speed1 = (ushort)value;
                    ++newTaskID;
                }
            }
        }

        public System.Windows.Media.SolidColorBrush RainColor
        {
            get
            {
                // The getter builds a new opaque brush on every read, so two reads never return
                // the same object.
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.rain.r, NavigationViewModel.Instance.mixButtom.rain.g, NavigationViewModel.Instance.mixButtom.rain.b));
            }
            set
            {
                // Changes are ignored unless IsEnabled is on, and this page turns it on with OPEN
                // and off with CLOSE.
                if (IsEnabled)
                {
                    // Alpha is neither compared nor stored, so only an RGB difference counts as a
                    // change.
                    if ((NavigationViewModel.Instance.mixButtom.rain.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.rain.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.rain.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.rain.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.rain.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.rain.b = value.Color.B;
                        ++newTaskID;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.rain.isCustomRGB;
            }
            set
            {
                // Increments newTaskID even when the same value is written again.
                NavigationViewModel.Instance.mixButtom.rain.isCustomRGB = value;
                ++newTaskID;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Forwards the localized string with id 16800 to PageCmd.
            PageCmd.Execute(Globalization.GetString(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // A case-insensitive parse; any text that is not an MB_RainPageCmd name throws before
            // either case runs.
            switch ((MB_RainPageCmd)System.Enum.Parse(typeof(MB_RainPageCmd), (string)parameter, true))
            {
                case MB_RainPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null, so repeated OPENs reuse
                    // the existing thread.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // This overwrites the shared MB_Mode, replacing whatever mode another page
                    // stored there.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RAIN;
                    ++newTaskID;
                    IsEnabled = true;
                    break;
                case MB_RainPageCmd.CLOSE:
                    // Resetting mre leaves the thread and tPage in place for the next OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Fills bytes 0 to 2, 4 and 5, 8, and 9 to 11 of the current row. Bytes 3, 6 and 7 keep
        /// what the row held before.
        /// </summary>
        public override void PageThread_Proc()
        {
            // When conn_index is -1, nothing is written and the write position does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is the fixed value 12 here, not MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 12;

                // The speed is split low byte first: 1000 gives byte 4 = 232 and byte 5 = 3.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RainSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RainSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each channel reads RainColor again, so a new brush is built from the stored
                // fields three times.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RainColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RainColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RainColor.Color.B;

                // All writes above index the row by writeAddr, so it may move only after they
                // finish. With the modulo, 511 plus one becomes 0.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
