/*
 * Edits the speed, color and custom-color flag of one lighting effect, stored in
 * NavigationViewModel.Instance.mixCircle.blink, and packs them into rows for the active
 * connection. Each property reads and writes that shared record directly and increments newTaskID
 * when it changes it. The OPEN command, also issued when the page loads, calls PageThreadInit
 * once, sets mre, sets MC_Mode to 0x08 and enables the page. CLOSE resets mre and disables the
 * page. PageThread_Proc writes one row into the connection's send buffer, then advances writeAddr.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.Mix96
{
    public class MC_BlinkViewModel : Helpers.ViewModelBase
    {
        private static MC_BlinkViewModel _instance;

        /// <summary>
        /// Lazily built on first read, without locking. Assigning null makes the next read create a
        /// fresh instance.
        /// </summary>
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MC_BlinkViewModel();
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// speed1 is a ushort, so the cast wraps values outside 0 to 65535; for example, -1 is
        /// stored as 65535. Equal values leave newTaskID untouched.
        /// </summary>
        public int BlinkSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.blink.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The getter returns a new brush on every read, with alpha fixed at 255 by Color.FromRgb.
        /// The setter needs a non-null brush, compares only R, G and B, and ignores alpha.
        /// </summary>
        public SolidColorBrush BlinkColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b)); }
            set
            {
                if ((NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R) || (NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G) || (NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// This increments newTaskID on every set, even when the same byte is assigned again.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;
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
            // The parameter is cast to string and parsed without regard to case. A name outside
            // MC_BlinkPageCmd throws.
            MC_BlinkPageCmd myCmd = (MC_BlinkPageCmd)Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true);
            switch (myCmd)
            {
                case MC_BlinkPageCmd.OPEN:
                    // Guarded by tPage, so PageThreadInit(30) runs only on the first OPEN.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // This is the same value that PageThread_Proc places at byte 3.
                    NavigationViewModel.Instance.MC_Mode = 0x08;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MC_BlinkPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Skips the write while conn_index is -1. Otherwise row writeAddr gets fixed bytes 0,
            // 1 and 3, the speed in bytes 4 and 5, the flag in byte 8 and RGB in bytes 9 to 11.
            // Bytes 2, 6 and 7 are left as they were.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x08;
                // Low byte first: 500 (0x01F4) gives 0xF4 at byte 4 and 0x01 at byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each of these three reads builds a separate brush from the current r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                // The index advances only after the row is complete. The modulo reuses the 512
                // rows as a ring, so 511 is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
