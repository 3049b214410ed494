/*
 * Holds one mix-circle lighting mode's settings and packs them into HID rows. The settings are a
 * speed, a color and a custom-RGB flag, all stored in
 * NavigationViewModel.Instance.mixCircle.apm_reptile. Each property reads and writes that shared
 * record directly. Each change bumps newTaskID. An OPEN page command, which LoadedCmd_Execute
 * sends on load, starts the page thread once, sets mre, records this mode in MC_Mode and enables
 * the page. CLOSE resets mre and disables the page. PageThread_Proc copies the current settings
 * into the next row of the connection's sendBuf ring and moves writeAddr forward.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.Mix64
{
    public class MC_ApmReptileViewModel : ViewModelBase
    {
        private static MC_ApmReptileViewModel instance;
        /// <summary>
        /// Built lazily on first access. The setter lets the instance be swapped, and a null
        /// assignment causes a new one to be created on the next get.
        /// </summary>
        public static MC_ApmReptileViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_ApmReptileViewModel();
                }
                return MC_ApmReptileViewModel.instance;
            }
            set
            {
                MC_ApmReptileViewModel.instance = value;
            }
        }

        /// <summary>
        /// The cast to ushort keeps only the low 16 bits, so for example 70000 is stored as 4464.
        /// newTaskID is bumped only when the stored speed changes.
        /// </summary>
        public int ApmReptileSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.speed1; }
            set
            {                
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (ushort)value;
                    newTaskID = newTaskID + 1;
                }
            }
        }

        /// <summary>
        /// The getter builds a new SolidColorBrush from the stored r, g, b on every read.
        /// Color.FromRgb always gives full alpha, so no transparency survives a round trip.
        /// </summary>
        public SolidColorBrush ApmReptileColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r,
                                                    NavigationViewModel.Instance.mixCircle.apm_reptile.g,
                                                    NavigationViewModel.Instance.mixCircle.apm_reptile.b));
            }
            set
            {                
                // Only R, G and B are compared and stored; the incoming brush's alpha is ignored.
                // Assigning a null brush throws NullReferenceException at value.Color.
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R || NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;

                    newTaskID = newTaskID + 1;
                }
            }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB; }
            // Unlike the speed and color setters, this setter bumps newTaskID even when the same
            // value is assigned again.
            set
            {
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;

                newTaskID = newTaskID + 1;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(MC_ApmReptilePageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses the string without regard to case. A non-string parameter throws
            // InvalidCastException, and a name that is not an MC_ApmReptilePageCmd member makes
            // Enum.Parse throw ArgumentException.
            MC_ApmReptilePageCmd command = (MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true);

            switch (command)
            {
                case MC_ApmReptilePageCmd.OPEN:
                    {
                        // The guard keeps PageThreadInit from being called again while tPage is
                        // set.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        mre.Set();

                        // MC_Mode lives on NavigationViewModel, so opening this page replaces
                        // whatever mode another page stored there.
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_REPTILE;
                        this.newTaskID = this.newTaskID + 1;

                        IsEnabled = true;
                        break;
                    }
                case MC_ApmReptilePageCmd.CLOSE:
                    {                        
                        // CLOSE leaves MC_Mode and tPage as they are. It only resets mre and
                        // clears IsEnabled.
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
            // A conn_index of -1 skips the whole row, and writeAddr is not advanced.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout at data[writeAddr, n]: bytes 0 and 1 are fixed values, byte 3 is the
                // mode code 0x09, bytes 4 and 5 hold the speed, byte 8 holds the flag, and bytes 9
                // to 11 hold R, G, B. Bytes 2, 6 and 7 are not touched.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x09;

                // The speed is written low byte first. A speed of 1000 (0x03E8) gives 0xE8 in byte
                // 4 and 0x03 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.ApmReptileSpeed >> 8);

                // The flag byte is copied as stored, with no mapping.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;

                // Each channel goes through ApmReptileColor's getter, which creates a new brush
                // every time, so one row builds three brushes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[(int)(UIntPtr)NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.ApmReptileColor.Color.B;

                // Moves to the next of 512 rows, wrapping from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
