/*
 * Keeps the breathing mode's speed, colour and custom-colour flag in the shared mixCircle.breath
 * on NavigationViewModel, bumping newTaskID when they change. Opening the page, through the load
 * command or PageCmd, makes breath the shared MC_Mode and starts the page thread on first use,
 * then sets mre. CLOSE just resets mre, so the same thread serves every later OPEN.
 * PageThread_Proc encodes mode, speed, flag and colour into one row of the current connection's
 * HID send ring.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.M75F
{
    /// <summary>
    /// Command names are parsed case-insensitively from the PageCmd string, so renaming a member
    /// changes which strings are accepted.
    /// </summary>
    /// <summary>
    /// View model for the breathing effect page. All state lives in the shared mixCircle.breath
    /// data on NavigationViewModel, so this class holds none of its own.
    /// </summary>
    public class MC_BreathViewModel : ViewModelBase
    {
        /// <summary>
        /// Instance creates this object on first access. Its setter lets another object take over
        /// for all later callers.
        /// </summary>
        private static MC_BreathViewModel instance;
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MC_BreathViewModel();
                return instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// Stored through a ushort cast, so the int wraps: 65536 becomes 0 and -1 becomes 65535.
        /// Writing the value already stored leaves newTaskID alone.
        /// </summary>
        public int BreathSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.breath.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The getter returns a new brush on each read, always opaque because Color.FromRgb fixes
        /// alpha at 255.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get { return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r, NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b)); }
            set
            {
                // Alpha is ignored in the comparison, so a brush differing only in alpha is
                // treated as unchanged. A null value throws.
                if (NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Every write bumps newTaskID, even one that stores the same byte again, unlike the speed
        /// and colour setters.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.breath.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends "OPEN" through PageCmd, so page load follows the same path as an explicit
            // open.
            PageCmd.Execute(MC_BreathPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Throws on a non-string parameter, a null string or an unknown name. A numeric string
            // parses even without a matching member, and then falls through both cases.
            MC_BreathPageCmd cmd = (MC_BreathPageCmd)System.Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_BreathPageCmd.OPEN:
                    // tPage survives CLOSE, so the thread is created once and only re-signalled
                    // afterwards.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();

                    // MC_Mode is shared, so this replaces any mode another effect page had set.
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BreathPageCmd.CLOSE:
                    // The breath settings are kept, and a later OPEN resends them.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // While conn_index is -1 the method writes nothing and leaves writeAddr unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Column 0 takes the head command, 1 the master command and 3 the mode. Columns 2,
                // 6 and 7 of this row are not touched and keep what the row last held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.MC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.BREATH;
                // Speed is split low byte first: 1000 (0x03E8) gives 0xE8 in column 4 and 0x03 in
                // column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((BreathSpeed) >> 8);
                // The stored flag byte is copied unchanged.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;//RGB
                // Three reads of BreathColor build three brushes from the shared r, g and b,
                // filling columns 9, 10 and 11.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;
                // Advancing only after the row is filled keeps every column on the same row.
                // Wrapping modulo 512 sends 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
