/*
 * Keeps the constant-colour settings in NavigationViewModel.Instance.mixButtom.normally and queues
 * them for the connected device. NormallyColor and IsCustomRGB write that record and increment
 * newTaskID, and the colour setter also raises a property-changed notification. OPEN creates the
 * page thread once, sets mre, stores NORMALLY as MB_Mode and sets IsEnabled; CLOSE resets mre and
 * clears IsEnabled. PageThread_Proc copies MB_Mode, the custom flag and RGB into the current
 * send-buffer row, then advances the 512-row write position.
 */
namespace RenraDex.Keyboard.LT64
{
    public class MB_NormallyViewModel : Helpers.ViewModelBase
    {
        static MB_NormallyViewModel _Instance;
        /// <summary>
        /// The first get creates the instance, and the setter replaces it for every later caller.
        /// </summary>
        public static MB_NormallyViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_NormallyViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        public System.Windows.Media.SolidColorBrush NormallyColor
        {
            get
            {
                // Each read returns a new opaque brush built from the stored channels.
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r, NavigationViewModel.Instance.mixButtom.normally.g, NavigationViewModel.Instance.mixButtom.normally.b));
            }
            set
            {
                // This setter has no IsEnabled check, unlike the other mode pages, so it applies
                // even while the page is closed. Only R, G and B are compared.
                if ((NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R)
                    || (NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G)
                    || (NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    ++newTaskID;
                    // The notification fires after the fields are stored, so a listener that reads
                    // NormallyColor gets the new colour. Its name is the localized string with id
                    // 20778.
                    PreviewLight(Globalization.GetString(20778));
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB;
            }
            set
            {
                // Increments newTaskID on every set, even when the value is unchanged.
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                ++newTaskID;
            }
        }

        private void PreviewLight(string name)
        {
            // Only forwards the given name to OnPropertyChanged.
            OnPropertyChanged(name);
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Hands the localized string with id 16800 to PageCmd.
            PageCmd.Execute(Globalization.GetString(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case and throws on a string that names no MB_NormallyPageCmd
            // member.
            switch ((MB_NormallyPageCmd)System.Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true))
            {
                case MB_NormallyPageCmd.OPEN:
                    // The thread is created only while tPage is null, and a reopen reuses it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // This overwrites the shared MB_Mode, and PageThread_Proc reads it back for
                    // byte 2.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                    ++newTaskID;
                    IsEnabled = true;
                    break;
                case MB_NormallyPageCmd.CLOSE:
                    // CLOSE leaves the thread in place and only resets mre.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// No speed is written here, so bytes 3 to 7 of the row keep their earlier contents.
        /// </summary>
        public override void PageThread_Proc()
        {
            // When there is no connection (-1), the row and writeAddr are left untouched.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // MB_Mode is read at write time, so if another page has changed it since OPEN,
                // that value goes out. The cast keeps its low byte.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)NavigationViewModel.Instance.MB_Mode;

                // Byte 8 carries the custom flag, and bytes 9 to 11 carry the colour as R, G, B.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;

                // Advancing must come last because every index above uses writeAddr. The modulo
                // wraps row 511 back to 0.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
