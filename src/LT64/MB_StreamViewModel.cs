/*
 * Exposes the stream lighting settings, including a direction byte and a custom-RGB flag, and
 * queues them as device records. Every property reads and writes
 * NavigationViewModel.Instance.mixButtom.stream, so the object holds no values of its own. Each
 * setter that stores a value increments newTaskID. OPEN prepares the page through PageThreadInit
 * when tPage is null, sets mre, selects STREAM mode and enables colour input, and CLOSE resets mre
 * and disables input. PageThread_Proc copies the current values into one row of the selected
 * connection's send buffer and advances its write index.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT64
{
    public class MB_StreamViewModel : Helpers.ViewModelBase
    {
        #region Singleton
        /// <summary>
        /// Stays null until the first Instance read creates it.
        /// </summary>
        static MB_StreamViewModel instance;
        /// <summary>
        /// Instance can be overwritten, or cleared so that the next get builds a new object.
        /// </summary>
        public static MB_StreamViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_StreamViewModel();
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
        /// Stored as ushort speed1, so the int getter never returns a negative value.
        /// </summary>
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.stream.speed1; }
            set
            {
                // The ushort is widened to int for the comparison, so 70000 never equals the
                // stored value.
                if (NavigationViewModel.Instance.mixButtom.stream.speed1 != value)
                {
                    // Only the low 16 bits survive the cast, so 70000 is stored as 4464.
                    NavigationViewModel.Instance.mixButtom.stream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Raw byte passed straight through to byte 3 of the record.
        /// </summary>
        public byte Dir
        {
            get { return NavigationViewModel.Instance.mixButtom.stream.dir; }
            set
            {
                // No equality check, so writing the current direction still bumps newTaskID.
                NavigationViewModel.Instance.mixButtom.stream.dir = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// Raw flag byte sent as byte 8 of the record.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.stream.isCustomRGB; }
            set
            {
                // Same as Dir: every assignment counts as a change, even the same value.
                NavigationViewModel.Instance.mixButtom.stream.isCustomRGB = value;
                newTaskID++;
            }
        }

        public SolidColorBrush StreamColor
        {
            // Each read makes a new brush with full opacity, so changes to that brush object are
            // not saved.
            get { return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.stream.r, NavigationViewModel.Instance.mixButtom.stream.g, NavigationViewModel.Instance.mixButtom.stream.b)); }
            set {
                // With the page disabled, the assignment is ignored and the stored colour stays.
                if (IsEnabled)
                {
                    // Only the three colour channels are compared; alpha has no effect.
                    if (NavigationViewModel.Instance.mixButtom.stream.r != value.Color.R || NavigationViewModel.Instance.mixButtom.stream.g != value.Color.G || NavigationViewModel.Instance.mixButtom.stream.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.stream.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.stream.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.stream.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        #endregion

        #region ICommand

        public override void LoadedCmd_Execute(object parameter)
        {
            // Routes a fixed string through PageCmd so that load is handled like any other page
            // command.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // A non-string parameter throws InvalidCastException, and null or an unrecognised name
            // throws from Enum.Parse. Matching ignores case.
            switch ((MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true))
            {
                case MB_StreamPageCmd.OPEN:
                    // Later OPENs skip PageThreadInit once tPage holds a value.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    // OPEN sets mre and CLOSE resets it, with no other bookkeeping.
                    mre.Set();
                    // Overwrites the shared active mode, which the other mode pages also set on
                    // OPEN.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STREAM;
                    // Moves the counter on each OPEN even if nothing was edited.
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_StreamPageCmd.CLOSE:
                    // Closing changes neither MB_Mode nor the stored stream values.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        #endregion

        #region ICommand

        /// <summary>
        /// Fills bytes 0 to 5 and 8 to 11 of the row at writeAddr, leaving bytes 6 and 7 as they
        /// were. The bytes are written out of order, but all go to the same row because writeAddr
        /// moves only at the end.
        /// </summary>
        public override void PageThread_Proc()
        {
            // Returns without writing when conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 comes from mixButtom.mode, as in the star and wind records.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // Three StreamColor reads, each building its own brush from the stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StreamColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StreamColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StreamColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Speed split little-endian: 512 (0x200) writes 0 to byte 4 and 2 to byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((StreamSpeed) >> 8);
                // Incremented only after the record is complete. Taking it modulo 512 turns 511
                // into 0, so rows are reused as a ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
