/*
 * Holds the settings for one lighting mode and queues them as a command row for the connected
 * device. RotationSpeed, RotationColor and IsCustomRGB read and write
 * NavigationViewModel.Instance.mixButtom.rotation directly, so any other code reading that object
 * sees the same values, and each accepted change increments newTaskID. PageCmd_Execute creates the
 * page thread on the first OPEN, Sets mre, selects the mode and enables colour edits; CLOSE Resets
 * mre and disables them. PageThread_Proc copies the current values into the send-buffer row at
 * writeAddr and then advances that index around a ring of 512 rows.
 */
using RenraDex.Keyboard.ID68;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    public class MB_RotationViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it stays null until Instance is first read or is assigned
        /// directly.
        /// </summary>
        static private MB_RotationViewModel instance = null;

        /// <summary>
        /// The getter creates the object on first use. The setter can replace it, and after that
        /// the getter returns the replacement.
        /// </summary>
        static public MB_RotationViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_RotationViewModel();
                return instance;
            }

            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// The property is an int but the value is stored as a ushort, so the setter truncates:
        /// 70000 becomes 4464 and -1 becomes 65535. Writing the value already stored does nothing
        /// and does not bump newTaskID.
        /// </summary>
        public int RotationSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.rotation.speed1;
            }

            set
            {
                if (NavigationViewModel.Instance.mixButtom.rotation.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.rotation.speed1 = (ushort)value;
                    ++this.newTaskID;
                }
            }
        }

        /// <summary>
        /// Each read builds a new brush from the stored r, g and b bytes. The setter ignores alpha
        /// and changes nothing while IsEnabled is false, which CLOSE sets.
        /// </summary>
        public SolidColorBrush RotationColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.rotation.r, NavigationViewModel.Instance.mixButtom.rotation.g, NavigationViewModel.Instance.mixButtom.rotation.b));
            }
            set
            {
                if (this.IsEnabled)
                {
                    // A change is written and counted only when at least one channel differs from
                    // the stored value.
                    if (NavigationViewModel.Instance.mixButtom.rotation.r != value.Color.R || NavigationViewModel.Instance.mixButtom.rotation.g != value.Color.G || NavigationViewModel.Instance.mixButtom.rotation.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.rotation.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.rotation.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.rotation.b = value.Color.B;
                        ++this.newTaskID;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike RotationSpeed, this setter bumps newTaskID even when the new value equals the
        /// stored one.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB = value;
                ++this.newTaskID;
            }
        }
        /// <summary>
        /// Loading the page takes the same path as an explicit OPEN, passing the enum name as the
        /// string that PageCmd_Execute parses.
        /// </summary>
        override public void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(RenraDex.Keyboard.ID68.MB_RotationPageCmd.OPEN.ToString()); 
        }
        override public bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        override public void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" also matches. A name outside MB_RotationPageCmd
            // throws ArgumentException, and a parameter that is not a string throws
            // InvalidCastException.
            MB_RotationPageCmd pageCmd = (MB_RotationPageCmd)Enum.Parse(typeof(MB_RotationPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MB_RotationPageCmd.OPEN:
                    // The page thread is created only on the first OPEN, with argument 30; later
                    // OPENs reuse the existing tPage.
                    if (this.tPage == null )
                        this.PageThreadInit(30);
                    
                    // OPEN Sets mre and CLOSE Resets it. Opening and closing toggle mre, and
                    // neither one recreates the thread.
                    this.mre.Set();

                    // Selects this page's mode on the shared navigation model, then bumps
                    // newTaskID just as a settings edit does.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROTATION;
                    ++this.newTaskID;

                    // IsEnabled is set last, so RotationColor accepts edits only after the rest of
                    // OPEN has run.
                    this.IsEnabled = true;
                    break;
                case MB_RotationPageCmd.CLOSE:
                    this.mre.Reset();

                    this.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Does nothing when conn_index is -1. Otherwise it fills the row at writeAddr: bytes 0 to
        /// 2 are fixed constants, bytes 4 and 5 hold the speed low byte first, byte 8 holds the
        /// custom-RGB flag and bytes 9 to 11 hold red, green and blue. Bytes 3, 6 and 7 are not
        /// written here.
        /// </summary>
        override public void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 17;
                // Little-endian split: a speed of 300 (0x012C) gives byte 4 = 0x2C and byte 5 =
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RotationSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RotationSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each RotationColor read builds a fresh brush from the stored bytes, so the three
                // channels are read separately.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RotationColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RotationColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RotationColor.Color.B;

                // The index moves on only after every byte of the row has been written. The modulo
                // turns 512 back into 0, so rows are reused in a ring of 512.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
