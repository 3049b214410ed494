/*
 * Keeps the breath lighting settings of the keyboard's mix-button lighting and queues them as rows
 * for the connected device. Properties read and write the shared
 * NavigationViewModel.Instance.mixButtom.breath record, so every page sees the same values. A
 * setter that changes a value bumps newTaskID. Opening the page selects breath mode, and
 * PageThread_Proc then copies speed, custom-RGB flag and colour into the next slot of the current
 * connection's send ring.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.SK87
{
    public class MB_BreathViewModel : ViewModelBase
    {
        static MB_BreathViewModel _instance;

        /// <summary>
        /// Lazily creates the single instance on first read. The setter can swap or clear it, and a
        /// read after clearing builds a fresh one.
        /// </summary>
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_BreathViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Exposed as int for binding, but stored in speed1, which the setter narrows to UInt16.
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.breath.speed1;
            }
            set
            {

                if (NavigationViewModel.Instance.mixButtom.breath.speed1 != value)
                {
                    // The cast keeps only the low 16 bits, so 70000 would be stored as 4464. The
                    // comparison above is done on the int, so such a value counts as a change on
                    // every set.
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        public System.Windows.Media.SolidColorBrush BreathColor
        {
            get
            {
                // Builds a new brush on each read from the stored r, g and b bytes, so callers
                // never share or mutate a stored brush.
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r, NavigationViewModel.Instance.mixButtom.breath.g, NavigationViewModel.Instance.mixButtom.breath.b));
            }
            set
            {
                // Colour changes are dropped while the page is not enabled. IsEnabled only turns
                // true in OPEN, so a binding that pushes a colour before OPEN leaves the stored
                // colour as it was.
                if (IsEnabled)
                {
                    // Only a real difference in some channel writes all three bytes and bumps
                    // newTaskID, so re-setting the same colour queues nothing new.
                    if ((NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;
                        newTaskID++;

                    }
                }
            }
        }
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB;
            }
            set
            {
                // Unlike the other setters, this one writes and bumps newTaskID even when the
                // value has not changed.
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
                newTaskID++;
            }
        }


        public override void LoadedCmd_Execute(object parameter)
        {
            // Runs OPEN on load, which selects this mode and queues its row.
            PageCmd.Execute(MB_BreathPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" works. A name that is not in the enum throws
            // ArgumentException, and a non-string parameter fails the cast.
            MB_BreathPageCmd c = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true);
            switch (c)
            {
                case MB_BreathPageCmd.OPEN:
                    // The page thread is created only once, with 30 passed to PageThreadInit.
                    // Later OPENs reuse it and only set mre again.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    // Selects breath as the active mode before bumping newTaskID, so the next
                    // queued row reflects this mode.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_BreathPageCmd.CLOSE:
                    // Reverses OPEN's mre.Set and disables the page. MB_Mode is not changed here.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With no connection (conn_index -1), nothing is written and writeAddr stays where it
            // was.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills one row of sendBuf.data at writeAddr, using columns 0 to 4 and 7 to 10.
                // Columns 5 and 6 are not written, so they keep whatever that ring slot held
                // before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;//MB_Mode
                // Speed goes out low byte first. For example, 1000 (0x03E8) puts 0xE8 in column 3
                // and 0x03 in column 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(BreathSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                // Each of these reads builds a new brush from the same stored bytes, so the three
                // channels match as long as nothing changes them in between.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.B;
                // The row is advanced only after every byte is written. The modulo wraps the index
                // over 512 slots, so 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }
        }
    }
}
