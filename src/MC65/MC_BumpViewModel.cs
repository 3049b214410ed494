/*
 * Stores the BUMP lighting mode's settings and packs them into rows of the active HID connection's
 * send buffer. Speed, colour and the custom-RGB flag live in
 * NavigationViewModel.Instance.mixCircle.bump and are accessed through it on every get and set,
 * with newTaskID incremented when a change is applied. When the page loads, OPEN initialises the
 * page thread once, calls mre.Set, puts BUMP into MC_Mode and enables the page. CLOSE calls
 * mre.Reset and disables it. PageThread_Proc writes one row per call at writeAddr.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MC_BumpViewModel : ViewModelBase
    {
        private static MC_BumpViewModel _instance;
        /// <summary>
        /// The getter constructs the instance on demand and caches it; the setter overwrites the
        /// cache, and null causes a new one on the next read.
        /// </summary>
        public static MC_BumpViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_BumpViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        /// <summary>
        /// Values are truncated to UInt16 on store, so 131072 becomes 0. The setter ignores writes
        /// that equal the stored speed, so newTaskID moves only on a real change.
        /// </summary>
        public int BumpSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.bump.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.bump.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.bump.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush BumpColor
        {
            get
            {
                // Each call returns a new opaque brush made from the stored bytes, so the stored
                // colour can change only through the setter.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.bump.r, NavigationViewModel.Instance.mixCircle.bump.g, NavigationViewModel.Instance.mixCircle.bump.b));
            }
            set
            {
                // Alpha takes no part in the comparison or storage, so opacity-only edits have no
                // effect. value.Color throws when the brush is null.
                if ((NavigationViewModel.Instance.mixCircle.bump.r != value.Color.R) || (NavigationViewModel.Instance.mixCircle.bump.g != value.Color.G) || (NavigationViewModel.Instance.mixCircle.bump.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.bump.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.bump.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.bump.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.bump.isCustomRGB;
            }
            set
            {
                // No equality guard here: each write, even an unchanged one, increments newTaskID.
                NavigationViewModel.Instance.mixCircle.bump.isCustomRGB = value;
                newTaskID++;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page is the same as issuing OPEN through PageCmd.
            PageCmd.Execute(MC_BumpPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse. Strings that name no member, and non-string parameters,
            // throw instead of being ignored.
            switch ((MC_BumpPageCmd)Enum.Parse(typeof(MC_BumpPageCmd), (string)parameter, true))
            {
                case MC_BumpPageCmd.OPEN:
                    // Only the first OPEN creates the thread; afterwards only mre.Set runs again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BUMP;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BumpPageCmd.CLOSE:
                    // Leaves tPage and MC_Mode untouched, so reopening reuses the thread.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // Without a connection index (-1), nothing is queued and writeAddr is unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout: 0 header, 1 fixed 0x0B, 3 mode, 4–5 speed, 8 custom-RGB flag, 9–11
                // colour. Bytes 2, 6 and 7 are not written by this method.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.BUMP;
                // Written low byte first: a speed of 600 (0x0258) writes 0x58 into byte 4 and 0x02
                // into byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BumpSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BumpSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BumpColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BumpColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BumpColor.Color.B;
                // The remainder by 512 wraps the index: from row 511 it moves to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
