/*
 * Keeps the ripple lighting settings in NavigationViewModel.Instance.mixButtom.ripple and queues
 * them for the connected device. Its properties write that shared record and increment newTaskID
 * to mark changes. OPEN creates the page thread once, sets mre, stores RIPPLE as MB_Mode and sets
 * IsEnabled; CLOSE resets mre and clears IsEnabled. PageThread_Proc copies mixButtom.mode, the
 * speed, the colour and the custom flag into the current send-buffer row, then moves the 512-row
 * write position on by one.
 */
namespace RenraDex.Keyboard.LT64
{
    public class MB_RippleViewModel : Helpers.ViewModelBase
    {
        static MB_RippleViewModel _Instance;
        /// <summary>
        /// The first get creates the instance, and a set replaces it for all later callers.
        /// </summary>
        public static MB_RippleViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_RippleViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Backed by ushort speed1, and newTaskID moves only when the stored value actually
        /// differs.
        /// </summary>
        public int RippleSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ripple.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value)
                {
                    // The cast keeps the low 16 bits, so 70000 becomes 4464.
                    NavigationViewModel.Instance.mixButtom.ripple.speed1 = (ushort)value;
                    ++newTaskID;
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB;
            }
            set
            {
                // This setter increments newTaskID on every set, with no equality check.
                NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB = value;
                ++newTaskID;
            }
        }

        public System.Windows.Media.SolidColorBrush RippleColor
        {
            get
            {
                // Every read builds a fresh opaque brush from the stored r, g and b.
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.ripple.r, NavigationViewModel.Instance.mixButtom.ripple.g, NavigationViewModel.Instance.mixButtom.ripple.b));
            }
            set
            {
                // Colour changes are dropped unless IsEnabled is on, and only OPEN sets it in this
                // class.
                if (IsEnabled)
                {
                    // Only the three RGB channels decide whether the colour changed.
                    if ((NavigationViewModel.Instance.mixButtom.ripple.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.ripple.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.ripple.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.ripple.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.ripple.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.ripple.b = value.Color.B;
                        ++newTaskID;
                    }
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Routes the localized string with id 16800 through PageCmd.
            PageCmd.Execute(Globalization.GetString(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case and throws on text that names no MB_RipplePageCmd member.
            switch ((MB_RipplePageCmd)System.Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true))
            {
                case MB_RipplePageCmd.OPEN:
                    // The thread is created only while tPage is null, so reopening reuses it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Writes the shared MB_Mode, replacing the mode stored by any page opened
                    // earlier.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RIPPLE;
                    ++newTaskID;
                    IsEnabled = true;
                    break;
                case MB_RipplePageCmd.CLOSE:
                    // CLOSE keeps the thread and only resets mre, ready for a later OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Writes bytes 0 to 2, 4 and 5, 8, and 9 to 11 of the current row. Byte 3 and bytes 6 and
        /// 7 keep their earlier contents.
        /// </summary>
        public override void PageThread_Proc()
        {
            // When there is no connection (-1), nothing is queued and writeAddr is unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 comes from mixButtom.mode, which is a separate field from the MB_Mode
                // that OPEN sets.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                // Low byte first: a speed of 513 gives byte 4 = 1 and byte 5 = 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RippleSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RippleSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RippleColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RippleColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RippleColor.Color.B;

                // Byte 8 is written after the colour bytes, but the indices never overlap, so the
                // order among these writes does not matter.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                // This must follow every row write, because each index re-reads writeAddr. The
                // modulo wraps 511 back to 0.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
