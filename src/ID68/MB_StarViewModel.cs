/*
 * Holds the settings for a lighting mode that has both a speed and a count, and queues them as a
 * command row for the connected device. StarSpeed, StarCnt and StarColor read and write
 * NavigationViewModel.Instance.mixButtom.star directly, sharing those values with any other
 * reader, and each accepted change increments newTaskID. PageCmd_Execute creates the page thread
 * on the first OPEN, Sets mre and enables colour edits; CLOSE Resets mre and disables them.
 * PageThread_Proc writes the current values into the send-buffer row at writeAddr and then
 * advances the index around 512 rows.
 */
using RenraDex.Keyboard.ID68;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    public class MB_StarViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it stays null until Instance is first read or is assigned.
        /// </summary>
        static private MB_StarViewModel instance = null;

        /// <summary>
        /// The getter creates the object lazily on first use. The setter can swap in another
        /// object, which later reads then return.
        /// </summary>
        static public MB_StarViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_StarViewModel();
                return instance;
            }

            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Stored as a ushort in speed1, so the setter truncates: 65536 becomes 0 and -1 becomes
        /// 65535. An unchanged value neither writes nor bumps newTaskID.
        /// </summary>
        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed1;
            }

            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (ushort)value;
                    ++this.newTaskID;
                }
            }
        }

        /// <summary>
        /// The count is kept in the star record's speed2 field, not in a field of its own. Like
        /// StarSpeed, it is truncated to 16 bits and ignored when unchanged.
        /// </summary>
        public int StarCnt
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed2;
            }

            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (ushort)value;
                    ++this.newTaskID;
                }
            }
        }

        /// <summary>
        /// Each read returns a new brush built from the stored r, g and b bytes. The setter drops
        /// alpha and is ignored entirely while IsEnabled is false, the state that CLOSE leaves.
        /// </summary>
        public SolidColorBrush StarColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.star.r, NavigationViewModel.Instance.mixButtom.star.g, NavigationViewModel.Instance.mixButtom.star.b));
            }
            set
            {
                if(this.IsEnabled)
                {
                    // The channels are written and newTaskID is bumped only if red, green or blue
                    // differs from what is stored.
                    if (NavigationViewModel.Instance.mixButtom.star.r != value.Color.R || NavigationViewModel.Instance.mixButtom.star.g != value.Color.G || NavigationViewModel.Instance.mixButtom.star.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.star.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.star.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.star.b = value.Color.B;
                        ++this.newTaskID;
                    }
                }
                
            }
        }
        /// <summary>
        /// Loading runs the OPEN branch through PageCmd, passing the enum name as text because
        /// PageCmd_Execute expects a string.
        /// </summary>
        override public void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(RenraDex.Keyboard.ID68.MB_StarPageCmd.OPEN.ToString()); 
        }
        override public bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        override public void PageCmd_Execute(object parameter)
        {
            // The match ignores case. An unknown name throws ArgumentException, and a non-string
            // parameter throws InvalidCastException at the cast.
            MB_StarPageCmd pageCmd = (MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MB_StarPageCmd.OPEN:
                    // tPage is created only on the first OPEN, with argument 30; every later OPEN
                    // reuses it.
                    if (this.tPage == null )
                        
                        this.PageThreadInit(30);

                    // Set here and Reset by CLOSE, so mre tracks whether the page is open; the
                    // thread itself is not stopped by CLOSE.
                    this.mre.Set();

                    // Sets mode 6, and the command always carries 6 in byte 2.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                    // Counted as a change so that selecting the mode is treated like a settings
                    // edit.
                    ++this.newTaskID;

                    // Set at the end of OPEN; from this point StarColor edits are accepted.
                    this.IsEnabled = true;
                    break;
                case MB_StarPageCmd.CLOSE:
                    this.mre.Reset();

                    this.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Skips all work when conn_index is -1. Otherwise it fills the row at writeAddr: bytes 0
        /// to 2 are fixed constants, bytes 4 and 5 hold the speed and bytes 6 and 7 the count, each
        /// low byte first, and bytes 9 to 11 hold the colour. This page writes neither byte 3 nor
        /// byte 8.
        /// </summary>
        override public void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 6;
                // Split into low and high bytes: a speed of 1000 (0x03E8) gives byte 4 = 0xE8 and
                // byte 5 = 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);
                // Same split for the count: a count of 20 gives byte 6 = 20 and byte 7 = 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(StarCnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StarColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StarColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StarColor.Color.B;

                // The index advances only once the row is complete. The modulo wraps 512 to 0, so
                // rows are reused in a 512-row ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
