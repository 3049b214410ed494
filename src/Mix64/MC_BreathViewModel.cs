/*
 * Holds one mix-circle lighting mode's speed, color and custom-RGB flag, stored in
 * NavigationViewModel.Instance.mixCircle.breath, and packs them into HID rows. The properties read
 * and write the shared record directly. Changing the speed or color bumps newTaskID, and so does
 * every assignment to the flag. LoadedCmd_Execute sends OPEN, which starts the page thread if
 * tPage is null, sets mre, records the mode in MC_Mode and enables the page. CLOSE resets mre and
 * disables it. PageThread_Proc writes one row of current settings into the selected connection's
 * 512-row sendBuf and moves writeAddr on.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.Mix64
{
    public class MC_BreathViewModel : ViewModelBase
    {
        private static MC_BreathViewModel instance;
        /// <summary>
        /// Lazily constructed singleton. Its setter allows substitution, and setting null forces a
        /// rebuild on the next access.
        /// </summary>
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_BreathViewModel();
                }
                return MC_BreathViewModel.instance;
            }
            set
            {
                MC_BreathViewModel.instance = value;
            }
        }

        /// <summary>
        /// speed1 is a ushort, so the cast keeps the low 16 bits; 65540 is stored as 4. The counter
        /// is bumped only when the value differs.
        /// </summary>
        public int BreathSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.breath.speed1; }
            set
            {                
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (ushort)value;
                    newTaskID = newTaskID + 1;
                }
            }
        }

        /// <summary>
        /// A new opaque brush is made from the stored channels on each read, so callers never share
        /// a brush instance.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get
            {                
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r,
                        NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b));
            }
            set
            {                
                // Only R, G and B are compared and copied; alpha is dropped. A null brush throws
                // NullReferenceException at value.Color.
                if (NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R || NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;

                    newTaskID = newTaskID + 1;
                }
            }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.breath.isCustomRGB; }
            // Bumps newTaskID on every assignment, even one that repeats the current value.
            set
            {
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;

                newTaskID = newTaskID + 1;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(MC_BreathPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses case-insensitively into MC_BreathPageCmd. A non-string parameter throws
            // InvalidCastException, and an unknown name makes Enum.Parse throw ArgumentException.
            MC_BreathPageCmd command = (MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true);

            switch (command)
            {
                case MC_BreathPageCmd.OPEN:
                    {
                        // Guarded by tPage being null, so a repeated OPEN does not call
                        // PageThreadInit again.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        mre.Set();

                        // MC_Mode is shared across pages, so this replaces any mode another page
                        // stored.
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BREATH;
                        this.newTaskID = this.newTaskID + 1;

                        IsEnabled = true;
                        break;
                    }
                case MC_BreathPageCmd.CLOSE:
                    {                        
                        // CLOSE leaves MC_Mode and tPage alone; only mre and IsEnabled change.
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1, the method writes nothing and leaves writeAddr unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout at data[writeAddr, n]: bytes 0 and 1 are fixed values, byte 3 is the
                // mode code 0x03, bytes 4 and 5 hold the speed, byte 8 holds the flag, and bytes 9
                // to 11 hold R, G, B. Bytes 2, 6 and 7 keep what was there.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x03;

                // Low byte first: a speed of 4660 (0x1234) gives 0x34 in byte 4 and 0x12 in byte
                // 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.BreathSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;

                // Each of these three reads goes through BreathColor's getter and allocates its
                // own brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.BreathColor.Color.B;

                // Keeps writeAddr in 0 to 511; after 511 the next row written is row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
