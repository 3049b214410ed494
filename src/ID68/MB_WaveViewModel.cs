/*
 * Holds the settings for a lighting mode that has a speed, a colour and a custom-RGB flag, and
 * queues them as a command row for the connected device. WaveSpeed, WaveColor and IsCustomRGB read
 * and write NavigationViewModel.Instance.mixButtom.wave directly, so the values are shared with
 * any other reader, and each change increments newTaskID. PageCmd_Execute creates the page thread
 * on the first OPEN, Sets mre and enables colour edits; CLOSE Resets mre and disables them.
 * PageThread_Proc writes the current values into the send-buffer row at writeAddr and advances the
 * index around 512 rows.
 */
using RenraDex.Keyboard.ID68;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    public class MB_WaveViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it stays null until the first read or an assignment.
        /// </summary>
        static private MB_WaveViewModel instance = null;

        /// <summary>
        /// The object is created lazily on first read. The setter can replace it, and later reads
        /// then return the replacement.
        /// </summary>
        static public MB_WaveViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_WaveViewModel();
                return instance;
            }

            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Kept as a ushort, so the setter truncates: -1 becomes 65535 and 65536 becomes 0. An
        /// equal value is ignored and does not bump newTaskID.
        /// </summary>
        public int WaveSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wave.speed1;
            }

            set
            {
                if (NavigationViewModel.Instance.mixButtom.wave.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wave.speed1 = (ushort)value;
                    ++this.newTaskID;
                }
            }
        }

        /// <summary>
        /// Each read builds a new brush from the stored bytes. The setter keeps only red, green and
        /// blue, and does nothing while IsEnabled is false, which is the state CLOSE leaves.
        /// </summary>
        public SolidColorBrush WaveColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wave.r, NavigationViewModel.Instance.mixButtom.wave.g, NavigationViewModel.Instance.mixButtom.wave.b));
            }
            set
            {
                if(this.IsEnabled)
                {
                        // Only a real change in at least one channel is stored and counted.
                        if (NavigationViewModel.Instance.mixButtom.wave.r != value.Color.R || NavigationViewModel.Instance.mixButtom.wave.g != value.Color.G || NavigationViewModel.Instance.mixButtom.wave.b != value.Color.B)
                        {
                        NavigationViewModel.Instance.mixButtom.wave.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wave.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wave.b = value.Color.B;
                        ++this.newTaskID;
                    }

                }
                
            }
        }

        /// <summary>
        /// Unlike WaveSpeed, this setter bumps newTaskID even when the value is unchanged, and it
        /// works whether or not the page is enabled.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wave.isCustomRGB;
            }

            set
            {
                NavigationViewModel.Instance.mixButtom.wave.isCustomRGB = value;
                ++this.newTaskID;
            }
        }
        /// <summary>
        /// Loading takes the OPEN path through PageCmd, passing the enum name as the string that
        /// PageCmd_Execute parses.
        /// </summary>
        override public void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(RenraDex.Keyboard.ID68.MB_WavePageCmd.OPEN.ToString()); 
        }
        override public bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        override public void PageCmd_Execute(object parameter)
        {
            // The match ignores case. An unknown name throws ArgumentException, and a non-string
            // parameter throws InvalidCastException.
            MB_WavePageCmd pageCmd = (MB_WavePageCmd)Enum.Parse(typeof(MB_WavePageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MB_WavePageCmd.OPEN:
                    // tPage is created once, on the first OPEN, with argument 30.
                    if (this.tPage == null )
                        this.PageThreadInit(30);
                    
                    // Set on OPEN and Reset on CLOSE; the thread stays in place between the two.
                    this.mre.Set();

                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WAVE;
                    // Counted as a change, the same way a settings edit is.
                    ++this.newTaskID;

                    // Set last; WaveColor edits take effect only from here.
                    this.IsEnabled = true;
                    break;
                case MB_WavePageCmd.CLOSE:
                    this.mre.Reset();

                    this.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Does nothing when conn_index is -1. Otherwise the row at writeAddr gets fixed constants
        /// in bytes 0 to 2, the speed in bytes 4 and 5 (low byte first), the custom-RGB flag in
        /// byte 8 and the colour in bytes 9 to 11. Bytes 3, 6 and 7 are not written.
        /// </summary>
        override public void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 10;
                // A speed of 256 (0x0100) gives byte 4 = 0 and byte 5 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WaveSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WaveSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WaveColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WaveColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WaveColor.Color.B;


                // The index moves on only after the whole row is written. The modulo wraps 512 to
                // 0, so the 512 rows are reused in a ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
