/*
 * Keeps the rotation lighting settings for the page and turns them into rows of the active
 * connection's send buffer. Every property reads and writes the rotation fields of
 * NavigationViewModel.Instance.mixButtom directly, so this class holds no copy of its own.
 * Accepted changes bump the inherited newTaskID. PageCmd_Execute opens or closes the page. Opening
 * calls PageThreadInit(30) the first time, sets mre, records the mode and enables colour edits.
 * PageThread_Proc packs speed, the custom-RGB flag and the colour into the next send-buffer row
 * and advances the write index.
 */
using Helpers;

using System;

using System.Windows.Media;

namespace RenraDex.Keyboard.MOON65
{
    public class MB_RotationViewModel : ViewModelBase
    {
        #region Singleton Mode
        /// <summary>
        /// Backing field for the lazily created instance returned by Instance.
        /// </summary>
        private static MB_RotationViewModel _instance;
        /// <summary>
        /// The instance is created on first read, with no locking. The setter can replace it or set
        /// it to null, and the next read then builds a fresh one.
        /// </summary>
        public static MB_RotationViewModel Instance
        {
            get { if (_instance == null) { _instance = new MB_RotationViewModel(); } return _instance; }
            set { _instance = value; }
        }
        #endregion

        /// <summary>
        /// Stored as UInt16 in the shared settings, so the setter truncates larger values: 70000
        /// becomes 70000 - 65536 = 4464. Assigning the value already stored does nothing and leaves
        /// newTaskID unchanged.
        /// </summary>
        public int RotationSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.rotation.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.rotation.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.rotation.speed1 = (UInt16)value;
                    ++newTaskID;
                }
            }
        }

        /// <summary>
        /// The getter builds a new brush from the stored r, g and b on every read, so Color.FromRgb
        /// always gives it full alpha. The setter only acts while IsEnabled is true, so colours set
        /// while the page is closed are dropped. When any channel differs, all three channels are
        /// written.
        /// </summary>
        public SolidColorBrush RotationColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.rotation.r, NavigationViewModel.Instance.mixButtom.rotation.g, NavigationViewModel.Instance.mixButtom.rotation.b)); }
            set
            {
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.rotation.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.rotation.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mixButtom.rotation.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.rotation.r = value.Color.R; NavigationViewModel.Instance.mixButtom.rotation.g = value.Color.G; NavigationViewModel.Instance.mixButtom.rotation.b = value.Color.B;
                        ++newTaskID;
                    }
                }
            }
        }
        /// <summary>
        /// Unlike speed and colour, this setter has no equality or IsEnabled check. Every
        /// assignment bumps newTaskID, even when the byte does not change.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB; }
            set { NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB = value; ++newTaskID; }
        }

        /// <summary>
        /// Runs PageCmd with the value returned by kbLight2Config.Ok__(kbLight1Config.p_hid__)
        /// rather than with a fixed OPEN or CLOSE string.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(kbLight2Config.Ok__(kbLight1Config.p_hid__));
        }

        /// <summary>
        /// Always true, so the page command is never disabled.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" matches OPEN. A non-string parameter fails the cast,
            // and a name matching no member makes Enum.Parse throw. Any other parsed member falls
            // through with no effect.
            switch ((mb_rotation_page_cmd)Enum.Parse(typeof(mb_rotation_page_cmd), (string)parameter, true))
            {
                case mb_rotation_page_cmd.OPEN:
                    // The page thread is set up only while tPage is null. Later opens reuse it and
                    // just set mre again.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    // Records rotation as the current mode on the shared navigation model. It
                    // bumps newTaskID even if no rotation setting changed.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROTATION;
                    ++newTaskID;
                    // Set last, so colour edits are accepted only after the mode has been
                    // recorded.
                    IsEnabled = true;
                    break;

                case mb_rotation_page_cmd.CLOSE:
                    // Closing resets mre and disables colour edits but keeps tPage, so the next
                    // OPEN skips PageThreadInit.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Fills bytes 0, 1, 2, 4, 5, 8, 9, 10 and 11 of the row at writeAddr in the active
        /// connection's sendBuf, then advances writeAddr. Nothing is written or advanced while
        /// conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 to 2 are fixed here, with byte 2 set to the constant 17 rather than to
                // mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 17;
                // Speed goes out low byte first: 300 gives byte 4 = 300 & 0xFF = 44 and byte 5 =
                // 300 >> 8 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RotationSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RotationSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each RotationColor read builds a new brush from the shared r, g and b fields, so
                // each channel is taken from those fields at the moment it is read.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RotationColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RotationColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RotationColor.Color.B;
                // writeAddr wraps in a ring of 512 rows. For example, 511 becomes 512, then 512 %
                // 512 = 0, so the next call overwrites row 0.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
