/*
 * Exposes the rotation lighting settings to a page and queues them as one record for the connected
 * device. Every property reads and writes NavigationViewModel.Instance.mixButtom.rotation
 * directly. The view model therefore keeps no copy of its own, and other code that uses that
 * object sees the same values. Each setter that stores a value also bumps newTaskID. OPEN calls
 * PageThreadInit if needed, sets mre and marks the page enabled, and CLOSE reverses mre and
 * IsEnabled. PageThread_Proc packs speed, the custom-RGB flag and the colour into the next row of
 * the connection's send buffer.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT64
{
    public class MB_RotationViewModel : Helpers.ViewModelBase
    {
        #region Singleton
        /// <summary>
        /// Null until Instance is first read, which then creates the object.
        /// </summary>
        static MB_RotationViewModel instance;
        /// <summary>
        /// The setter can replace or clear the shared instance; after it is set to null, the next
        /// get builds a fresh one.
        /// </summary>
        public static MB_RotationViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_RotationViewModel();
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
        /// Exposed as int but stored as the ushort speed1, so reads always fall in 0 to 65535.
        /// </summary>
        public int RotationSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.rotation.speed1; }
            set
            {
                // Equal values skip both the write and the newTaskID bump.
                if (NavigationViewModel.Instance.mixButtom.rotation.speed1 != value)
                {
                    // The cast keeps only the low 16 bits, so 70000 is stored as 4464 and -1 as
                    // 65535.
                    NavigationViewModel.Instance.mixButtom.rotation.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush RotationColor
        {
            // A new fully opaque brush is built on every read from the stored r, g, b bytes, so
            // edits to a returned brush never reach mixButtom.
            get { return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.rotation.r, NavigationViewModel.Instance.mixButtom.rotation.g, NavigationViewModel.Instance.mixButtom.rotation.b)); }
            set {
                // While IsEnabled is false, incoming colours are dropped entirely rather than kept
                // for later.
                if (IsEnabled)
                {
                    // Only R, G and B are compared, so a change in alpha alone stores nothing and
                    // leaves newTaskID as it is.
                    if (NavigationViewModel.Instance.mixButtom.rotation.r != value.Color.R || NavigationViewModel.Instance.mixButtom.rotation.g != value.Color.G || NavigationViewModel.Instance.mixButtom.rotation.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.rotation.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.rotation.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.rotation.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB; }
            set
            {
                // This setter has no equality check, so assigning the same byte still bumps
                // newTaskID.
                NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion

        #region ICommand

        /// <summary>
        /// Sends a fixed string through PageCmd, so page load takes the same parsing path as any
        /// other page command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string, or the cast throws InvalidCastException. It names an
            // MB_RotationPageCmd member without regard to case. Null or an unknown name makes
            // Enum.Parse throw.
            switch ((MB_RotationPageCmd)Enum.Parse(typeof(MB_RotationPageCmd), (string)parameter, true))
            {
                case MB_RotationPageCmd.OPEN:
                    // Once tPage is set, later OPENs skip PageThreadInit and keep the existing
                    // one.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Marks rotation as the active mode; the other pages' OPEN cases overwrite
                    // MB_Mode with their own value.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROTATION;
                    // Bumped even when no setting changed, so newTaskID moves on every OPEN as
                    // well as on edits.
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_RotationPageCmd.CLOSE:
                    // CLOSE leaves MB_Mode and all stored settings untouched; only mre and
                    // IsEnabled change.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        #endregion

        #region ICommand

        public override void PageThread_Proc()
        {
            // When conn_index is -1, nothing is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 to 2 are fixed here, whereas the star, stream and wind records take byte
                // 2 from mixButtom.mode. Bytes 3, 6 and 7 are not written, so they keep what the
                // row held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 17;
                // Speed goes little-endian into bytes 4 and 5: 300 (0x12C) gives 44 in byte 4 and
                // 1 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RotationSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((RotationSpeed) >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each of these three reads builds its own brush from the stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RotationColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RotationColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RotationColor.Color.B;
                // writeAddr may advance only after every byte is in place, because each index
                // above uses its current value. The modulo makes the buffer a 512-row ring: 511
                // becomes 512, then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
