/*
 * Holds the settings for a directional lighting mode and queues them as a command row for the
 * connected device. WindSpeed, Dir and WindColor read and write
 * NavigationViewModel.Instance.mixButtom.wind directly, so other readers of that object share the
 * same values, and each change increments newTaskID. PageCmd_Execute creates the page thread on
 * the first OPEN, Sets mre and enables colour edits; CLOSE Resets mre and disables them.
 * PageThread_Proc copies the current values into the send-buffer row at writeAddr and then
 * advances the index around a ring of 512 rows.
 */
using RenraDex.Keyboard.ID68;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    public class MB_WindViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it is null until the first read or an assignment.
        /// </summary>
        static private MB_WindViewModel instance = null;

        /// <summary>
        /// The getter creates the object lazily on first use, and the setter can swap in a
        /// different object.
        /// </summary>
        static public MB_WindViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_WindViewModel();
                return instance;
            }

            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Stored as a ushort, so ints outside 0 to 65535 are truncated: 70000 becomes 4464. An
        /// unchanged value neither writes nor bumps newTaskID.
        /// </summary>
        public int WindSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wind.speed1;
            }

            set
            {
                if (NavigationViewModel.Instance.mixButtom.wind.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wind.speed1 = (ushort)value;
                    ++this.newTaskID;
                }
            }
        }

        /// <summary>
        /// Stored as one byte and sent unchanged in byte 3. The setter does no range check and
        /// bumps newTaskID even when the value is unchanged.
        /// </summary>
        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wind.dir;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.wind.dir = value;
                ++this.newTaskID;
            }
        }

        /// <summary>
        /// Each read makes a new brush from the stored r, g and b bytes. The setter ignores alpha
        /// and does nothing while IsEnabled is false, as it is after CLOSE.
        /// </summary>
        public SolidColorBrush WindColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wind.r, NavigationViewModel.Instance.mixButtom.wind.g, NavigationViewModel.Instance.mixButtom.wind.b));
            }
            set
            {
                if(this.IsEnabled)
                {
                        // The channels are written, and newTaskID bumped, only when red, green or
                        // blue differs from the stored value.
                        if (NavigationViewModel.Instance.mixButtom.wind.r != value.Color.R || NavigationViewModel.Instance.mixButtom.wind.g != value.Color.G || NavigationViewModel.Instance.mixButtom.wind.b != value.Color.B)
                        {
                        NavigationViewModel.Instance.mixButtom.wind.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wind.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wind.b = value.Color.B;
                        ++this.newTaskID;
                    }

                }
                
            }
        }
        /// <summary>
        /// Loading the page runs the OPEN branch, passing the enum name as text for PageCmd_Execute
        /// to parse.
        /// </summary>
        override public void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(RenraDex.Keyboard.ID68.MB_WindPageCmd.OPEN.ToString()); 
        }
        override public bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        override public void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. An unknown name throws ArgumentException, and a non-string
            // parameter throws InvalidCastException at the cast.
            MB_WindPageCmd pageCmd = (MB_WindPageCmd)Enum.Parse(typeof(MB_WindPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MB_WindPageCmd.OPEN:
                    // The thread is created only on the first OPEN, with argument 30; later OPENs
                    // reuse tPage.
                    if (this.tPage == null )
                        this.PageThreadInit(30);
                    
                    // Set here and Reset by CLOSE; tPage itself is not stopped or recreated by
                    // either command.
                    this.mre.Set();

                    // Sets mode 9, and byte 2 of the command is always 9.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WIND;
                    // Selecting the mode is counted as a change, as a settings edit would be.
                    ++this.newTaskID;

                    // Set at the end of OPEN, after which WindColor edits are accepted.
                    this.IsEnabled = true;
                    break;
                case MB_WindPageCmd.CLOSE:
                    this.mre.Reset();

                    this.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Skips the work when conn_index is -1. Otherwise the row at writeAddr gets fixed
        /// constants in bytes 0 to 2, the direction in byte 3, the speed in bytes 4 and 5 and the
        /// colour in bytes 9 to 11. Bytes 6 to 8 are not written here.
        /// </summary>
        override public void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // Low byte first: a speed of 600 (0x0258) gives byte 4 = 0x58 and byte 5 = 0x02.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WindSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WindSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WindColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WindColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WindColor.Color.B;


                // The index advances only after the row is filled. The modulo wraps 512 back to 0,
                // so the buffer is used as a ring of 512 rows.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
