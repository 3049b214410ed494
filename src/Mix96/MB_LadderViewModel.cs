/*
 * Holds the settings of the ladder lighting effect and turns them into fixed-layout records for
 * the connected device. LadderSpeed, LadderColor, IsCustomRGB and Dir do not keep their own
 * values; each reads and writes NavigationViewModel.Instance.mixButtom.ladder, and each change
 * bumps newTaskID. Opening the page starts the page thread once, sets mre, makes LADDER the
 * current MB_Mode and enables colour edits. PageThread_Proc then copies the current values into
 * the next slot of the active connection's send buffer.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.Mix96
{
    public class MB_LadderViewModel : Helpers.ViewModelBase
    {
        private static MB_LadderViewModel _Instance;
        /// <summary>
        /// Creates the shared instance lazily on first read; assigning null makes the next read
        /// build a fresh one.
        /// </summary>
        public static MB_LadderViewModel Instance
        {
            get { if (_Instance == null) _Instance = new MB_LadderViewModel(); return _Instance; }
            set { _Instance = value; }
        }

        /// <summary>
        /// Stored as a ushort, so the int is cut to 16 bits by the cast: 70000 is stored as 4464
        /// and -1 as 65535, and a set of the same value leaves newTaskID alone.
        /// </summary>
        public int LadderSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.ladder.speed1; }
            set { if (NavigationViewModel.Instance.mixButtom.ladder.speed1 != value) { NavigationViewModel.Instance.mixButtom.ladder.speed1 = (ushort)value; newTaskID++; } }
        }

        public SolidColorBrush LadderColor
        {
            // Builds a new brush from the stored r, g, b on every read, so editing the returned
            // brush changes nothing stored.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.ladder.r, NavigationViewModel.Instance.mixButtom.ladder.g, NavigationViewModel.Instance.mixButtom.ladder.b)); }
            // Ignored while IsEnabled is false, for example after CLOSE; alpha is never stored,
            // and only a change in some channel bumps newTaskID.
            set { if (IsEnabled) { if (NavigationViewModel.Instance.mixButtom.ladder.r != value.Color.R || NavigationViewModel.Instance.mixButtom.ladder.g != value.Color.G || NavigationViewModel.Instance.mixButtom.ladder.b != value.Color.B) { NavigationViewModel.Instance.mixButtom.ladder.r = value.Color.R; NavigationViewModel.Instance.mixButtom.ladder.g = value.Color.G; NavigationViewModel.Instance.mixButtom.ladder.b = value.Color.B; newTaskID++; } } }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB; }
            // Bumps newTaskID on every set, even when the value is unchanged.
            set { NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB = value; newTaskID++; }
        }

        public byte Dir
        {
            get { return NavigationViewModel.Instance.mixButtom.ladder.dir; }
            // The ladder page's own direction; the roll page keeps its own in mixButtom.roll.dir.
            set { NavigationViewModel.Instance.mixButtom.ladder.dir = value; newTaskID++; }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page goes through the same OPEN path as an explicit command.
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" works; a name not in MB_LadderPageCmd throws, and a
            // non-string parameter fails the cast.
            switch ((MB_LadderPageCmd)Enum.Parse(typeof(MB_LadderPageCmd), (string)parameter, true))
            {
                case MB_LadderPageCmd.OPEN:
                    // The thread is created only while tPage is null, so reopening the page reuses
                    // the first one.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.LADDER;
                    newTaskID++;
                    // IsEnabled is set last, so the colour setter takes effect only once the mode
                    // switch is done.
                    IsEnabled = true;
                    break;
                case MB_LadderPageCmd.CLOSE:
                    // CLOSE leaves MB_Mode and the stored values as they are.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With no connection (conn_index of -1) nothing is written and writeAddr does not
            // move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Each slot is one row of sendBuf.data; bytes 0 to 2 here are fixed constants, and
                // bytes 6 and 7 are never written by this page, so they keep whatever the slot
                // held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // Speed goes low byte first: 300 gives byte 4 = 44 and byte 5 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LadderSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LadderSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                // Each channel read builds its own brush from the stored fields.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.LadderColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.LadderColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.LadderColor.Color.B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // writeAddr wraps over 512 slots: 511 becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
