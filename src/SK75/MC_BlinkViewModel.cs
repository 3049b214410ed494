/*
 * Edits the blink mode's speed, color and custom-RGB flag, which are held in the shared
 * NavigationViewModel.Instance.mixCircle.blink. While the page is open, it queues them as one row
 * of the active device's send ring. Each setter writes straight into the shared store and
 * increments newTaskID. PageCmd_Execute handles OPEN and CLOSE: OPEN creates the page thread once,
 * sets mre and switches MC_Mode to BLINK. PageThread_Proc reads the same properties back to build
 * each row, so the latest edits go into the next row it writes.
 */
using RenraDex.Helpers;
using RenraDex.Properties;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK75
{
    public class MC_BlinkViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily when Instance is first read; setting it to null makes the next read
        /// construct a new one.
        /// </summary>
        private static MC_BlinkViewModel instance;
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_BlinkViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Stored as the ushort speed1, so the cast wraps values outside 0 to 65535; -1 becomes
        /// 65535. newTaskID increments only when the stored value differs.
        /// </summary>
        public int BlinkSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.blink.speed1;
            }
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
        /// Each read builds a new, fully opaque brush from the stored r, g and b; alpha is never
        /// kept.
        /// </summary>
        public SolidColorBrush BlinkColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b));
            }
            set
            {
                // Only the R, G and B channels are compared, so a brush that differs only in alpha
                // is ignored. A null value throws NullReferenceException when value.Color is read.
                if ((NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R) ||
                    (NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                    )
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// This setter increments newTaskID on every assignment, even when the byte is unchanged,
        /// unlike the speed and color setters.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// Sends a string looked up by key through PageCmd; it has to name an MC_BlinkPageCmd
        /// member, or parsing throws.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(ObfuscatedStrings.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A non-string parameter fails the cast, and an unknown name
            // makes Enum.Parse throw ArgumentException.
            switch ((MC_BlinkPageCmd)Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true))
            {
                case MC_BlinkPageCmd.OPEN:
                    // The thread is created only once, guarded by tPage being null; reopening
                    // reuses it and just sets mre again.
                    if (this.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();
                    // MC_Mode is shared by every mode page, so opening this one overrides the mode
                    // set by the page opened before it.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BlinkPageCmd.CLOSE:
                    this.mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // When no connection is selected (conn_index is -1), no row is written and writeAddr
            // does not advance.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                // Index 3 is the only fixed header byte that differs between these mode pages;
                // here it is 0x08.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x08;
                // Speed is split little-endian: 1000 (0x03E8) puts 0xE8 at index 4 and 0x03 at
                // index 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
                // Bytes 8 to 11 hold the flag and the color channels. Each BlinkColor read builds
                // its own brush from the same stored r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // writeAddr cycles through 512 rows; after row 511 it wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
