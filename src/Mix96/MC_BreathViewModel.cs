/*
 * Edits the speed, color and custom-color flag of one lighting effect kept in
 * NavigationViewModel.Instance.mixCircle.breath, and queues them as rows for the active
 * connection. The properties read and write that shared record in place, and each change
 * increments newTaskID. OPEN, issued when the page loads, calls PageThreadInit once, sets mre,
 * sets MC_Mode to 0x03 and enables the page. CLOSE resets mre and disables the page.
 * PageThread_Proc copies the current values into the next row of the send buffer and then moves
 * its write index on.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.Mix96
{
    public class MC_BreathViewModel : Helpers.ViewModelBase
    {
        private static MC_BreathViewModel _instance;

        /// <summary>
        /// Created on first read with no locking. The setter can swap or clear the instance, and
        /// after a null set the next read builds a new one.
        /// </summary>
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MC_BreathViewModel();
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// The setter casts to ushort, so out-of-range input wraps; for example, 65537 is stored as
        /// 1. newTaskID changes only if the stored value differs.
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
        /// Each read returns a new brush built from r, g and b with alpha 255. The setter reads RGB
        /// from a non-null brush, discards alpha, and bumps newTaskID only when a channel changes.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r, NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b)); }
            set
            {
                if ((NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R) || (NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G) || (NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Unlike speed and color, this increments newTaskID on every assignment, whether or not
        /// the byte changes.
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
            PageCmd.Execute(@"OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string. Parsing ignores case, and an unknown name makes
            // Enum.Parse throw ArgumentException.
            MC_BreathPageCmd myCmd = (MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true);
            switch (myCmd)
            {
                case MC_BreathPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null, so later OPEN commands
                    // skip it.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // This is the same value that PageThread_Proc writes at byte 3.
                    NavigationViewModel.Instance.MC_Mode = 0x03;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MC_BreathPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is written while conn_index is -1. Otherwise row writeAddr gets fixed bytes
            // 0, 1 and 3, the speed in 4 and 5, the flag in 8 and RGB in 9 to 11. Bytes 2, 6 and 7
            // keep their old contents.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x03;
                // Little-endian order: 1000 (0x03E8) puts 0xE8 at byte 4 and 0x03 at byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;
                // Filling before advancing keeps writeAddr off a half-written row. The modulo
                // sends index 512 back to 0, reusing the rows as a ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
