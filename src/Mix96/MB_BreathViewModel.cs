/*
 * Exposes the breathing effect's speed, RGB color and custom-color flag as bindable properties.
 * These properties read and write NavigationViewModel.Instance.mixButtom.breath directly, so this
 * view model keeps no copy of its own. Real changes increment the inherited newTaskID counter.
 * OPEN lazily starts the page thread, sets mre, switches MB_Mode to BREATH and enables editing,
 * and CLOSE resets mre and disables editing. PageThread_Proc packs the settings into the next row
 * of the connected device's send ring.
 */
using RenraDex.Helpers;

namespace RenraDex.Keyboard.Mix96
{
    using System;
    using System.Windows.Media;

    public class MB_BreathViewModel : ViewModelBase
    {
        static MB_BreathViewModel instance;
        /// <summary>
        /// Creates one shared instance on first read. The public setter lets other code replace it,
        /// and assigning null makes the next read build a new one.
        /// </summary>
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_BreathViewModel();
                }

                return instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// The property is exposed as int but stored as ushort, so the setter truncates. For
        /// example, 70000 compares unequal to any stored value and is saved as 70000 - 65536 =
        /// 4464.
        /// </summary>
        public int BreathSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.breath.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The getter builds a new opaque brush on every read. The setter does nothing while
        /// IsEnabled is false. It compares only the three channels, so an alpha-only change is
        /// ignored.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get { return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r, NavigationViewModel.Instance.mixButtom.breath.g, NavigationViewModel.Instance.mixButtom.breath.b)); }
            set
            {
                if (IsEnabled == true)
                {
                    if ((NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// This setter has no equality check, so assigning the current value still increments
        /// newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Runs PageCmd with the string returned by Encode32.Decode(16800), so it follows the same
        /// parse path as a command sent from the view.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(RenraDex.Encode3.Encode32.Decode(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an MB_BreathPageCmd member, matched ignoring
            // case. A null parameter or an unknown name makes Enum.Parse throw.
            switch ((MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true))
            {
                case MB_BreathPageCmd.OPEN:
                    // PageThreadInit(30) is called only while tPage is null, so reopening the page
                    // skips it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MB_BreathPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;

                default:
                    break;
            }
        }



        /// <summary>
        /// Writes one row at writeAddr, and does so only while conn_index is not -1. Columns 0-2
        /// get 0x08, 0x05 and 0x03, and columns 4-5 get the speed in little-endian order. For
        /// example, speed 300 (0x012C) gives 0x2C then 0x01. Column 8 gets the flag and columns
        /// 9-11 get the color; columns 3, 6 and 7 keep their old bytes.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x03;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.BreathSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.BreathColor.Color.B;

                // The remainder keeps writeAddr in 0-511, so the buffer works as a ring. A
                // writeAddr of 511 becomes 512 % 512 = 0, and the next row overwrites row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512;
            }
        }

        public MB_BreathViewModel()
        {
        }
    }
}
