/*
 * Keeps the settings for the BLINK lighting mode and serialises them into records on the active
 * HID connection's send buffer. Every property is a pass-through to
 * NavigationViewModel.Instance.mixCircle.blink, so other code that changes those fields is
 * reflected here on the next read. Property changes increment newTaskID. The page's OPEN command
 * starts the page thread once, calls mre.Set, switches MC_Mode to BLINK and sets IsEnabled; CLOSE
 * reverses only the last two steps. PageThread_Proc copies speed, flag and colour into the row at
 * writeAddr and advances it.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MC_BlinkViewModel : ViewModelBase
    {
        private static MC_BlinkViewModel _instance;
        /// <summary>
        /// Returns the same object on every read until the setter replaces it; the first read, or a
        /// read after null is assigned, constructs a new one.
        /// </summary>
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_BlinkViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        /// <summary>
        /// Stored as UInt16, so values outside 0..65535 wrap, for example -1 becomes 65535. The
        /// inequality check keeps repeated equal writes from incrementing newTaskID.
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
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush BlinkColor
        {
            get
            {
                // Color.FromRgb gives an opaque colour, and a new brush is built on each read, so
                // callers never share or alter the stored bytes through it.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b));
            }
            set
            {
                // Opacity is not compared or stored, so a change to alpha alone is ignored.
                // Passing null throws on value.Color.
                if ((NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R) || (NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G) || (NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB;
            }
            set
            {
                // This setter has no equality check, so rewriting the current flag still
                // increments newTaskID.
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;
                newTaskID++;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading reuses the OPEN branch of PageCmd_Execute by passing the member name as
            // text.
            PageCmd.Execute(MC_BlinkPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Matching is case-insensitive. A name that is not a member throws, as does a
            // non-string parameter.
            switch ((MC_BlinkPageCmd)Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true))
            {
                case MC_BlinkPageCmd.OPEN:
                    // The thread is set up only on the first OPEN; later opens just call mre.Set
                    // again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BlinkPageCmd.CLOSE:
                    // Closing does not clear tPage or MC_Mode, so a later OPEN skips thread
                    // creation.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // Nothing is queued and writeAddr does not move while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                // Layout of the row: 0 header, 1 fixed 0x0B, 3 mode, 4–5 speed, 8 custom-RGB flag,
                // 9–11 R, G, B. Bytes 2, 6 and 7 are left as the row already held them.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.BLINK;
                // Low byte first: a speed of 1000 (0x03E8) writes 0xE8 then 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                // The modulo keeps the index within 512 rows: 511 + 1 = 512 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
