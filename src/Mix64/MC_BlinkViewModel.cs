/*
 * Holds one mix-circle lighting mode's settings and serializes them into HID rows. The settings
 * are a speed, an RGB color and a custom-RGB flag, kept in
 * NavigationViewModel.Instance.mixCircle.blink. Properties read and write that shared record
 * directly. Speed and color bump newTaskID only on a real change, while the flag bumps it on every
 * assignment. OPEN, sent on load by LoadedCmd_Execute, starts the page thread once, sets mre, puts
 * this mode in MC_Mode and enables the page; CLOSE resets mre and disables it. PageThread_Proc
 * copies the settings into the next sendBuf row and advances writeAddr.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.Mix64
{
    public class MC_BlinkViewModel : ViewModelBase
    {
        private static MC_BlinkViewModel instance;
        /// <summary>
        /// Created on first use. The setter may replace the instance, and a null value means the
        /// next get constructs another.
        /// </summary>
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_BlinkViewModel();
                }
                return MC_BlinkViewModel.instance;
            }
            set
            {
                MC_BlinkViewModel.instance = value;
            }
        }

        /// <summary>
        /// The ushort cast discards all but the low 16 bits, so 65536 is stored as 0. newTaskID is
        /// bumped only when speed1 actually changes.
        /// </summary>
        public int BlinkSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.blink.speed1; }
            set
            {                
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (ushort)value;
                    newTaskID = newTaskID + 1;
                }
            }
        }

        /// <summary>
        /// Every read returns a newly built, fully opaque brush made from the stored r, g, b.
        /// </summary>
        public SolidColorBrush BlinkColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r,
                        NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b));
            }
            set
            {                
                // Alpha is neither compared nor stored. A null brush throws NullReferenceException
                // when value.Color is read.
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R || NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;

                    newTaskID = newTaskID + 1;
                }
            }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB; }
            // This setter has no equality check, so assigning the same byte still bumps newTaskID.
            set
            {
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;

                newTaskID = newTaskID + 1;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(MC_BlinkPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string is parsed without regard to case. A non-string parameter throws
            // InvalidCastException, and a name outside MC_BlinkPageCmd throws ArgumentException.
            MC_BlinkPageCmd command = (MC_BlinkPageCmd)Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true);

            switch (command)
            {
                case MC_BlinkPageCmd.OPEN:
                    {
                        // The call is guarded by tPage being null, so PageThreadInit is not called
                        // a second time on a repeated OPEN.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        mre.Set();

                        // This overwrites the shared MC_Mode that other pages' OPEN commands also
                        // set.
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;
                        this.newTaskID = this.newTaskID + 1;

                        IsEnabled = true;
                        break;
                    }
                case MC_BlinkPageCmd.CLOSE:
                    {                        
                        // Only mre and IsEnabled change on CLOSE; MC_Mode keeps the blink value.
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
            // A conn_index of -1 means no row is written and the ring position is unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout at data[writeAddr, n]: bytes 0 and 1 are fixed values, byte 3 is the
                // mode code 0x08, bytes 4 and 5 hold the speed, byte 8 holds the flag, and bytes 9
                // to 11 hold the color. Bytes 2, 6 and 7 are not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x08;

                // The low byte goes first: a speed of 256 (0x0100) puts 0x00 in byte 4 and 0x01 in
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.BlinkSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;

                // Each channel read calls BlinkColor's getter again, building a separate brush, so
                // the row costs three brush allocations.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.BlinkColor.Color.B;

                // Steps writeAddr forward and wraps it at 512, so 511 is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
