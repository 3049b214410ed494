/*
 * Edits the horse mode's speed, color and custom-RGB flag, which are stored in the shared
 * NavigationViewModel.Instance.mixCircle.horse. While the page is open, it queues them into the
 * active device's send ring. Each setter writes straight into that shared structure and increments
 * newTaskID. OPEN creates the page thread once, sets mre and makes HORSE the current MC_Mode;
 * CLOSE resets mre. PageThread_Proc reads the properties back on each call and writes one row of
 * sendBuf.data with the current settings.
 */
using RenraDex.Helpers;
using RenraDex.Properties;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK75
{
    public class MC_HorseViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance; assigning null makes a later read construct
        /// another one.
        /// </summary>
        private static MC_HorseViewModel instance;
        public static MC_HorseViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_HorseViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
  
        /// <summary>
        /// Held in the ushort speed1, so the setter's cast truncates: 65537 is stored as 1.
        /// newTaskID increments only when the value changes.
        /// </summary>
        public int HorseSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.horse.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.horse.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.horse.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Each read builds a new brush with full opacity from the stored r, g and b; alpha is not
        /// kept.
        /// </summary>
        public SolidColorBrush HorseColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.horse.r, NavigationViewModel.Instance.mixCircle.horse.g, NavigationViewModel.Instance.mixCircle.horse.b));
            }
            set
            {
                // Alpha is not compared, so a brush that differs only in alpha changes nothing. A
                // null value throws NullReferenceException on value.Color.
                if ((NavigationViewModel.Instance.mixCircle.horse.r != value.Color.R) ||
                    (NavigationViewModel.Instance.mixCircle.horse.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mixCircle.horse.b != value.Color.B)
                    )
                {
                    NavigationViewModel.Instance.mixCircle.horse.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.horse.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.horse.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// newTaskID increments on every assignment, whether or not the byte actually changes.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.horse.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixCircle.horse.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// Runs PageCmd with a string retrieved by key; unless it names an MC_HorsePageCmd member,
        /// parsing throws.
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
            // Parsing ignores case. A non-string parameter throws InvalidCastException, and an
            // unmatched name throws ArgumentException.
            switch ((MC_HorsePageCmd)Enum.Parse(typeof(MC_HorsePageCmd), (string)parameter, true))
            {
                case MC_HorsePageCmd.OPEN:
                    // The page thread is created only while tPage is null; later OPENs reuse it
                    // and set mre again.
                    if (this.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();
                    // Overwrites the shared MC_Mode, so the mode selected by any other page is
                    // replaced.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.HORSE;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_HorsePageCmd.CLOSE:
                    this.mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no active connection; no row is written and writeAddr is
            // left as it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                // Index 3 is 0x0D on this page; it is the only fixed header byte that differs
                // between these mode pages.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x0D;
            // Little-endian: speed 600 (0x0258) puts 0x58 at index 4 and 0x02 at index 5.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)HorseSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(HorseSpeed >> 8);
                // Bytes 8 to 11 hold the flag followed by R, G and B. Each HorseColor read creates
                // a new brush from the same stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = HorseColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = HorseColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = HorseColor.Color.B;
              
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Keeps writeAddr inside the 512-row ring: after 511 it wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
