/*
 * Keeps one lighting mode's speed, colour and custom-colour flag in
 * NavigationViewModel.Instance.mixCircle.breath, so every getter reads that shared store and every
 * setter writes back to it and bumps newTaskID. OPEN creates the page thread once through
 * PageThreadInit(30), sets mre and switches MC_Mode to BREATH. CLOSE resets mre. PageThread_Proc
 * then packs the current settings into one row of the connected device's send buffer and advances
 * the write position around 512 rows.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK61
{
    public class MC_BreathViewModel : Helpers.ViewModelBase
    {
        private static MC_BreathViewModel _Instance;
        /// <summary>
        /// Built lazily on first read. Assigning replaces the shared instance, and assigning null
        /// makes the next read build a fresh one.
        /// </summary>
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_BreathViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Stored as a ushort, so the cast wraps out-of-range values: 70000 becomes 4464 and -1
        /// becomes 65535. The early return compares the int before the cast, so a wrapping value
        /// that lands on the stored one still counts as a change.
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 == value)
                    return;
                NavigationViewModel.Instance.mixCircle.breath.speed1 = (ushort)value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Each read builds a new opaque brush from the stored r, g and b. The setter compares only
        /// those three channels, so an alpha-only difference is no change, and a null brush throws
        /// when its Color is read.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r, NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R || NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G || NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// This setter has no equality check, so writing the same flag still bumps newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// Hands the vr.tr command text to PageCmd. PageCmd_Execute below turns such text into an
        /// MC_BreathPageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(vr.tr("16800"));
            return;
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A null or non-string parameter, or text naming no enum member,
            // throws. A member other than OPEN or CLOSE falls through the switch.
            MC_BreathPageCmd cmd = (MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_BreathPageCmd.OPEN:
                    // Later OPENs reuse the existing thread and only set mre again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BreathPageCmd.CLOSE:
                    // tPage is kept, so a later OPEN skips PageThreadInit.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Does nothing while conn_index is -1. Otherwise the row at writeAddr gets 8 and 11 at
        /// offsets 0 and 1, 3 at offset 3, speed at 4 and 5, the flag at 8 and red, green, blue at
        /// 9 to 11. Offsets 2, 6 and 7 are not written.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 3;
                // The speed is written low byte first: 300 (0x012C) puts 44 at offset 4 and 1 at
                // offset 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;

                // Advancing and then taking the value modulo 512 wraps the position, so row 511 is
                // followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512;
            }
        }

    }
}
