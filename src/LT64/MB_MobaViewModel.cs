/*
 * Keeps the moba lighting settings in the shared NavigationViewModel.Instance.mixButtom.moba
 * record and queues them for the connected device. The properties read and write that record
 * directly, and each accepted change increments newTaskID. OPEN creates the page thread once, sets
 * mre, stores MOBA as MB_Mode and turns IsEnabled on; CLOSE resets mre and turns IsEnabled off.
 * PageThread_Proc packs speed, the custom-colour flag and RGB into the current row of the device's
 * send buffer, then advances the buffer's write position.
 */
namespace RenraDex.Keyboard.LT64
{
    public class MB_MobaViewModel : Helpers.ViewModelBase
    {
        static MB_MobaViewModel _Instance;
        /// <summary>
        /// The first get creates the instance. The setter replaces the shared instance, and a get
        /// after setting null builds a fresh one.
        /// </summary>
        public static MB_MobaViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_MobaViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Backed by the ushort speed1 field. Setting the value already stored changes nothing, so
        /// newTaskID moves only on a real change.
        /// </summary>
        public int MobaSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.moba.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.moba.speed1 != value)
                {
                    // The cast keeps the low 16 bits, so 70000 is stored as 4464 and -1 as 65535.
                    NavigationViewModel.Instance.mixButtom.moba.speed1 = (ushort)value;
                    ++newTaskID;
                }
            }
        }

        public System.Windows.Media.SolidColorBrush MobaColor
        {
            get
            {
                // Each read builds a new opaque brush from the stored r, g and b, because FromRgb
                // fixes alpha at 255.
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.moba.r, NavigationViewModel.Instance.mixButtom.moba.g, NavigationViewModel.Instance.mixButtom.moba.b));
            }
            set
            {
                // OPEN sets IsEnabled and CLOSE clears it, so colour edits made while the page is
                // closed are dropped.
                if (IsEnabled)
                {
                    // Only the RGB channels are compared and stored, so a brush that differs only
                    // in alpha counts as unchanged.
                    if ((NavigationViewModel.Instance.mixButtom.moba.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.moba.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.moba.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.moba.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.moba.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.moba.b = value.Color.B;
                        ++newTaskID;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.moba.isCustomRGB;
            }
            set
            {
                // Unlike the speed and colour setters, this one increments newTaskID on every set,
                // even when the value is the same.
                NavigationViewModel.Instance.mixButtom.moba.isCustomRGB = value;
                ++newTaskID;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Passes the localized string with id 16800 to PageCmd instead of acting directly.
            PageCmd.Execute(Globalization.GetString(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case. A non-string parameter fails the cast, and a string that
            // names no member throws, so no case runs.
            switch ((MB_MobaPageCmd)System.Enum.Parse(typeof(MB_MobaPageCmd), (string)parameter, true))
            {
                case MB_MobaPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null, so later OPENs reuse the
                    // existing thread.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // MB_Mode lives on the shared NavigationViewModel, so opening this page
                    // overwrites the mode stored by any other page.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.MOBA;
                    ++newTaskID;
                    IsEnabled = true;
                    break;
                case MB_MobaPageCmd.CLOSE:
                    // CLOSE keeps tPage and its thread, so a later OPEN only sets mre again.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Fills one send-buffer row: bytes 0 to 2 form a header, 4 and 5 hold the speed, 8 the
        /// custom flag and 9 to 11 the colour. Bytes 3, 6 and 7 keep whatever the row held before.
        /// </summary>
        public override void PageThread_Proc()
        {
            // When conn_index is -1, nothing is queued and writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is the fixed value 21 here, not MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 21;

                // The speed goes out low byte first: 300 gives byte 4 = 44 and byte 5 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)MobaSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(MobaSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = MobaColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = MobaColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = MobaColor.Color.B;

                // Every index above re-reads writeAddr, so all row writes must finish before this
                // step. The modulo makes the buffer a 512-row ring, so 511 wraps to 0.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
