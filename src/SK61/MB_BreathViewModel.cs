/*
 * Exposes the breathing-effect settings held in NavigationViewModel.Instance.mixButtom.breath to
 * the view and queues them as one row of the active connection's HID send buffer. The properties
 * read and write that shared store directly, so any other code using mixButtom.breath sees the
 * same values, and each accepted change increments newTaskID. PageCmd OPEN, sent by
 * LoadedCmd_Execute, calls PageThreadInit once, sets mre, writes 0x03 to MB_Mode and enables the
 * page; CLOSE resets mre and disables it. PageThread_Proc packs speed, the custom-RGB flag and
 * colour into the row at writeAddr and then advances it.
 */
using System;

namespace RenraDex.Keyboard.SK61
{
    public class MB_BreathViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created lazily on the first read of Instance, with no locking; the setter can replace
        /// it, and assigning null makes the next read build a new instance.
        /// </summary>
        static MB_BreathViewModel _instance = null;
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_BreathViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Speed is stored as ushort, so the cast keeps only the low 16 bits: setting 70000 stores
        /// 4464 (70000 - 65536). The comparison is made on the int value, before the cast.
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.breath.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (ushort)value;
                    this.newTaskID++;
                }
            }
        }

        /// <summary>
        /// The getter builds a new opaque brush from the stored r, g and b on every read. The
        /// setter compares and copies only R, G and B, ignoring alpha, and drops the value entirely
        /// while IsEnabled is false, which holds until PageCmd OPEN has run.
        /// </summary>
        public System.Windows.Media.SolidColorBrush BreathColor
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(
                    NavigationViewModel.Instance.mixButtom.breath.r,
                    NavigationViewModel.Instance.mixButtom.breath.g,
                    NavigationViewModel.Instance.mixButtom.breath.b));
            }
            set
            {
                if (this.IsEnabled == true)
                {
                    if (NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;
                        this.newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one increments newTaskID on every assignment, even when
        /// the flag is unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
                this.newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // The numeric value of OPEN is passed as a string. Enum.Parse accepts numeric strings,
            // and a number that is not a named MB_BreathPageCmd falls through to default.
            this.PageCmd.Execute(((Int32)MB_BreathPageCmd.OPEN).ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A parameter that is not a string throws InvalidCastException,
            // and a string that matches no name or number throws from Enum.Parse.
            switch ((MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (String)parameter, true))
            {
                case MB_BreathPageCmd.OPEN:
                    // Checking tPage keeps repeated OPENs from calling PageThreadInit again; later
                    // OPENs only set mre, write the mode and re-enable the page.
                    if (this.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();
                    NavigationViewModel.Instance.MB_Mode = 0x03;
                    this.newTaskID++;
                    this.IsEnabled = true;
                    break;
                // CLOSE leaves tPage as it is, so a later OPEN reuses the existing page thread.
                case MB_BreathPageCmd.CLOSE:
                    this.mre.Reset();
                    this.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Does nothing while conn_index is -1. Otherwise it fills one row of sendBuf.data: columns
        /// 0 and 1 take fixed bytes, column 2 the literal 0x03, columns 3-4 the speed little-endian
        /// (300 gives 0x2C then 0x01), column 7 the custom-RGB flag and columns 8-10 red, green and
        /// blue; columns 5 and 6 are not written here.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)this.BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.BreathSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.BreathColor.Color.B;
                // The row index wraps at 512, so after row 511 the next write goes to row 0 and
                // overwrites that slot.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
