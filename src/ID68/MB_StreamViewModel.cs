/*
 * Holds the settings for a directional lighting mode and queues them as a command row for the
 * connected device. StreamSpeed, Dir, IsCustomRGB and StreamColor read and write
 * NavigationViewModel.Instance.mixButtom.stream directly, so the values are shared with other
 * readers of that object, and each change bumps newTaskID. PageCmd_Execute creates the page thread
 * on the first OPEN, Sets mre and enables colour edits, while CLOSE Resets mre and disables them.
 * PageThread_Proc copies the current values into the send-buffer row at writeAddr and moves the
 * index on around 512 rows.
 */
using RenraDex.Keyboard.ID68;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    public class MB_StreamViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it is null until the first read or an assignment.
        /// </summary>
        static private MB_StreamViewModel instance = null;

        /// <summary>
        /// The getter creates the object lazily, and the setter can replace it with another object.
        /// </summary>
        static public MB_StreamViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_StreamViewModel();
                return instance;
            }

            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Stored as a ushort, so out-of-range ints are truncated: 70000 is stored as 4464. Setting
        /// the value already stored does nothing and leaves newTaskID unchanged.
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.stream.speed1;
            }

            set
            {
                if (NavigationViewModel.Instance.mixButtom.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.stream.speed1 = (ushort)value;
                    ++this.newTaskID;
                }
            }
        }

        /// <summary>
        /// Stored as a single byte and sent unchanged in byte 3. The setter does no range check and
        /// bumps newTaskID even when the value is unchanged.
        /// </summary>
        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.stream.dir;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.stream.dir = value;
                ++this.newTaskID;
            }
        }

        /// <summary>
        /// Like Dir, this setter always bumps newTaskID, even for an equal value, and it is not
        /// gated by IsEnabled.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.stream.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.stream.isCustomRGB = value;
                ++this.newTaskID;
            }
        }

        /// <summary>
        /// Each read makes a new brush from the stored r, g and b bytes. The setter ignores alpha
        /// and does nothing while IsEnabled is false, as it is after CLOSE.
        /// </summary>
        public SolidColorBrush StreamColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.stream.r, NavigationViewModel.Instance.mixButtom.stream.g, NavigationViewModel.Instance.mixButtom.stream.b));
            }
            set
            {
                if(this.IsEnabled)
                {
                    // The write and the newTaskID bump happen only when some channel actually
                    // differs.
                    if (NavigationViewModel.Instance.mixButtom.stream.r != value.Color.R || NavigationViewModel.Instance.mixButtom.stream.g != value.Color.G || NavigationViewModel.Instance.mixButtom.stream.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.stream.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.stream.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.stream.b = value.Color.B;
                        ++this.newTaskID;
                    }
                }
                
            }
        }
        /// <summary>
        /// Loading the page is routed through PageCmd as OPEN, using the enum's name because
        /// PageCmd_Execute parses a string.
        /// </summary>
        override public void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(RenraDex.Keyboard.ID68.MB_StreamPageCmd.OPEN.ToString()); 
        }
        override public bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        override public void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. An unrecognised name throws ArgumentException, and a
            // non-string parameter fails the cast with InvalidCastException.
            MB_StreamPageCmd pageCmd = (MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MB_StreamPageCmd.OPEN:
                    // The thread is created only on the first OPEN, with argument 30; later OPENs
                    // reuse tPage.
                    if (this.tPage == null )
                        this.PageThreadInit(30);
                    
                    // CLOSE Resets what this line Sets, so repeated OPEN and CLOSE toggle mre
                    // without recreating the thread.
                    this.mre.Set();

                    // Mode 5 is selected here, and the command's byte 2 is always 5.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STREAM;
                    // Selecting the mode is counted as a change, just like editing a setting.
                    ++this.newTaskID;

                    // Enabled only after the mode is set; StreamColor edits are accepted from here
                    // on.
                    this.IsEnabled = true;
                    break;
                case MB_StreamPageCmd.CLOSE:
                    this.mre.Reset();

                    this.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// When conn_index is -1 nothing is queued. Otherwise the row at writeAddr gets fixed
        /// constants in bytes 0 to 2, the direction in byte 3, the speed in bytes 4 and 5, the
        /// custom-RGB flag in byte 8 and the colour in bytes 9 to 11. Bytes 6 and 7 are not written
        /// here.
        /// </summary>
        override public void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 is this page's own constant, not the shared mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 5;
                // Dir goes in as the raw stored byte, with no mapping.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StreamColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StreamColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StreamColor.Color.B;
                // The custom-RGB flag is written after the colour bytes; the order inside one row
                // does not matter, because writeAddr has not moved yet.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                // Low byte first: a speed of 513 (0x0201) gives byte 4 = 0x01 and byte 5 = 0x02.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                // The row counts as complete only when writeAddr moves past it. The modulo sends
                // 512 back to 0, so the buffer is a ring of 512 rows.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
