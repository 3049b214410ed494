/*
 * Edits the settings of one lighting effect, kept in
 * NavigationViewModel.Instance.mixCircle.apm_reptile, and packs them into rows queued for the
 * active connection. The properties read and write that shared record directly, and each change
 * increments newTaskID. Loading the page issues OPEN, which calls PageThreadInit once, sets mre,
 * selects mode 0x09 and enables the page. CLOSE resets mre and disables the page. PageThread_Proc
 * copies the current values into the next row of the send buffer and then advances the write
 * index.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.Mix96
{
    public class MC_ApmReptileViewModel : Helpers.ViewModelBase
    {
        private static MC_ApmReptileViewModel _instance;

        /// <summary>
        /// Created lazily on first read, with no locking. The setter can replace the instance, and
        /// setting null makes the next read build a new one.
        /// </summary>
        public static MC_ApmReptileViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MC_ApmReptileViewModel();
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// The value is stored as a ushort, so the cast wraps numbers outside 0 to 65535; for
        /// example, 70000 is stored as 4464. newTaskID moves only when the value differs.
        /// </summary>
        public int ApmReptileSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each read builds a new opaque brush from r, g and b. The setter reads only the RGB
        /// channels of a non-null brush, drops alpha, and bumps newTaskID only if a channel
        /// differs.
        /// </summary>
        public SolidColorBrush ApmReptileColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b)); }
            set
            {
                if ((NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R) || (NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G) || (NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one increments newTaskID on every assignment, even when
        /// the byte is unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(@"OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string. Matching ignores case, so "open" works, and a name
            // not in MC_ApmReptilePageCmd makes Enum.Parse throw ArgumentException.
            MC_ApmReptilePageCmd myCmd = (MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true);
            switch (myCmd)
            {
                case MC_ApmReptilePageCmd.OPEN:
                    // PageThreadInit(30) is called only while tPage is null, so a repeated OPEN
                    // does not call it again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // This is the same mode value that PageThread_Proc writes at byte 3.
                    NavigationViewModel.Instance.MC_Mode = 0x09;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MC_ApmReptilePageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes nothing while conn_index is -1. Otherwise it fills row writeAddr as follows:
        /// bytes 0, 1 and 3 are fixed, 4 and 5 hold the speed, 8 holds the custom flag, and 9 to 11
        /// hold the color. Bytes 2, 6 and 7 keep whatever the row held before.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x09;
                // The speed goes in low byte first: 300 (0x012C) puts 0x2C at byte 4 and 0x01 at
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;
                // The row is filled before the index moves. The modulo reuses the 512 rows as a
                // ring, so 511 plus 1 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
