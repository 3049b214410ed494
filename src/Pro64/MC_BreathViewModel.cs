/*
 * Holds the breath-mode settings for the mix-circle lighting and writes them as one record into
 * the connected device's send buffer. No values are stored in this class: every property reads and
 * writes NavigationViewModel.Instance.mixCircle.breath, and changes bump newTaskID. "OPEN" creates
 * the page thread once, sets mre and makes breath the current MC_Mode, while "CLOSE" resets mre.
 * PageThread_Proc copies the current speed, flag and color into the next free row of sendBuf.
 */
namespace RenraDex.Keyboard.Pro64
{
    using RenraDex.Helpers;
    using System;
    using System.Windows.Media;

    public class MC_BreathViewModel : ViewModelBase
    {
        private static MC_BreathViewModel instance;

        /// <summary>
        /// Speed is stored as a ushort, so values outside 0..65535 wrap: 70000 is stored as 4464
        /// and -1 as 65535. newTaskID moves only when the stored value differs from the incoming
        /// int.
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (ushort) value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The getter builds a new brush from the stored bytes on each read. The setter copies only
        /// R, G and B, so alpha is dropped, and bumps newTaskID if any channel differs; a null
        /// brush throws when value.Color is read.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r, NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b));
            }
            set
            {
                if (((NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R) || (NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G)) || (NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Unlike the speed and color setters, this one bumps newTaskID on every assignment, even
        /// when the value is unchanged.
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
        /// Created on first get; the setter can replace it, and assigning null makes the next get
        /// build a fresh one.
        /// </summary>
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_BreathViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            base.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The parameter must be a string naming a MC_BreathPageCmd member, matched ignoring case.
        /// A non-string throws InvalidCastException, and null or an unknown name throws from
        /// Enum.Parse.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch (((MC_BreathPageCmd) Enum.Parse(typeof(MC_BreathPageCmd), (string) parameter, true)))
            {
                case MC_BreathPageCmd.OPEN:
                    // The page thread is created only on the first OPEN; later opens reuse it and
                    // just set mre again.
                    if (base.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    base.mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BREATH;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;

                case MC_BreathPageCmd.CLOSE:
                    // Only mre and IsEnabled change here; the thread and the stored breath
                    // settings stay as they are.
                    base.mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout: byte 0 = 8, byte 1 = 11, byte 3 = 3, bytes 4–5 the speed with the
                // low byte first, byte 8 the flag, bytes 9–11 the color. Bytes 2, 6 and 7 keep
                // whatever that row held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 3;
                // For example, speed 300 (0x012C) becomes byte 4 = 0x2C and byte 5 = 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte) this.BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte) (this.BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.BreathColor.Color.B;
                // Rows form a ring of 0x200 (512) rows: after row 511 the next record goes to row
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 0x200;
            }
        }
    }
}
