/*
 * Keeps the roll lighting settings in NavigationViewModel.Instance.mixButtom.roll and queues them
 * for the connected device. Speed, direction, the custom-colour flag and colour read and write
 * that shared record, and each accepted change increments newTaskID. OPEN creates the page thread
 * once, sets mre, stores ROLL as MB_Mode and enables colour edits; CLOSE resets mre and disables
 * them. PageThread_Proc packs mixButtom.mode, the direction, the speed, RGB and the flag into the
 * current send-buffer row, then advances the 512-row write position.
 */
namespace RenraDex.Keyboard.LT64
{
    public class MB_RollViewModel : Helpers.ViewModelBase
    {
        static MB_RollViewModel _Instance;
        /// <summary>
        /// Created on first get. The setter swaps the shared instance, and setting null causes a
        /// new one to be built on the next get.
        /// </summary>
        public static MB_RollViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_RollViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Stored in the ushort speed1, and the setter skips the update when the value is already
        /// stored.
        /// </summary>
        public int RollSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {
                    // The cast keeps the low 16 bits, so -1 is stored as 65535.
                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (ushort)value;
                    ++newTaskID;
                }
            }
        }

        /// <summary>
        /// The direction byte goes out unchanged as byte 3 of each row.
        /// </summary>
        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.dir;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.roll.dir = value;
                // Increments newTaskID on every set, even when the direction is unchanged.
                ++newTaskID;
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.roll.isCustomRGB = value;
                // Like Dir, this setter increments newTaskID without checking for equality.
                ++newTaskID;
            }
        }

        public System.Windows.Media.SolidColorBrush RollColor
        {
            get
            {
                // A new opaque brush is built on each read from the stored channels.
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.roll.r, NavigationViewModel.Instance.mixButtom.roll.g, NavigationViewModel.Instance.mixButtom.roll.b));
            }
            set
            {
                // Edits are ignored while IsEnabled is off, and this page turns it on with OPEN
                // and off with CLOSE.
                if (IsEnabled)
                {
                    // Alpha is ignored: only R, G and B are compared and copied.
                    if ((NavigationViewModel.Instance.mixButtom.roll.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.roll.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.roll.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.roll.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.roll.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.roll.b = value.Color.B;
                        ++newTaskID;
                    }
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends the localized string with id 16800 through PageCmd.
            PageCmd.Execute(Globalization.GetString(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // A case-insensitive parse; text naming no MB_RollPageCmd member throws before either
            // case runs.
            switch ((MB_RollPageCmd)System.Enum.Parse(typeof(MB_RollPageCmd), (string)parameter, true))
            {
                case MB_RollPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null, so later OPENs reuse the
                    // existing thread.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Writes the shared MB_Mode, overwriting the mode any other page stored there.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROLL;
                    ++newTaskID;
                    IsEnabled = true;
                    break;
                case MB_RollPageCmd.CLOSE:
                    // Only mre is reset; the thread stays in place for a later OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Of the modes in this namespace, this is the only row that fills byte 3. It writes bytes
        /// 0 to 5, 8 and 9 to 11, while bytes 6 and 7 keep their old contents.
        /// </summary>
        public override void PageThread_Proc()
        {
            // When conn_index is -1, nothing is queued and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is read from mixButtom.mode, not from the MB_Mode that OPEN sets.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // The speed goes out low byte first: 258 gives byte 4 = 2 and byte 5 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RollSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RollSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RollColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RollColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RollColor.Color.B;

                // The flag is written after the colour, but the indices are distinct, so the order
                // among these writes does not change the row.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                // This step must come after every write above, since each write indexes the row by
                // writeAddr. The modulo keeps the position between 0 and 511.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
