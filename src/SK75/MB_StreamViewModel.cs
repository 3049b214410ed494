/*
 * Binds the stream lighting settings in NavigationViewModel.Instance.mixButtom.stream to the page
 * and writes them into the active connection's send buffer. Every setter writes straight into
 * mixButtom.stream and increments the inherited newTaskID counter. The speed and color setters do
 * so only on a change, while Dir and IsCustomRGB do so on every assignment. OPEN starts the page
 * thread once, sets mre, selects STREAM as the mode and enables the page, and CLOSE resets mre and
 * disables it. PageThread_Proc fills one sendBuf row with mode, direction, speed, color flag and
 * color.
 */
using RenraDex.Helpers;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK75
{
    public class MB_StreamViewModel : ViewModelBase
    {
        private static MB_StreamViewModel _instance;

        /// <summary>
        /// Lazily created on the first get; assigning null makes the next get build a fresh
        /// instance.
        /// </summary>
        public static MB_StreamViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_StreamViewModel();
                }
                return MB_StreamViewModel._instance;
            }
            set
            {
                MB_StreamViewModel._instance = value;
            }
        }
        /// <summary>
        /// The ushort cast wraps values outside 0 to 65535, for example 70000 becomes 4464;
        /// newTaskID moves only when the int differs from speed1.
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
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Unlike the speed setter, this one has no change test, so assigning the current value
        /// still increments newTaskID.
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
                newTaskID++;
            }
        }
        /// <summary>
        /// Stored as a byte, not a bool, and sent as-is in cell 8; every assignment increments
        /// newTaskID.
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
                newTaskID++;
            }
        }

        /// <summary>
        /// Each get builds a new brush from r, g and b. Sets are dropped while IsEnabled is false,
        /// and the channels are copied only if one differs.
        /// </summary>
        public SolidColorBrush StreamColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.stream.r, NavigationViewModel.Instance.mixButtom.stream.g, NavigationViewModel.Instance.mixButtom.stream.b));
            }
            set
            {
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.stream.r != value.Color.R || NavigationViewModel.Instance.mixButtom.stream.g != value.Color.G || NavigationViewModel.Instance.mixButtom.stream.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.stream.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.stream.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.stream.b = value.Color.B;
                        newTaskID++;
                    }

                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Reuses the PageCmd path so load and explicit OPEN behave the same.
            this.PageCmd.Execute(MB_StreamPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; an unknown name throws, and a non-string parameter fails the
            // cast.
            var viewCmd = (MB_StreamPageCmd)System.Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true);
            switch (viewCmd)
            {
                case MB_StreamPageCmd.OPEN:
                    {
                        // Only the first OPEN creates the page thread; later ones find tPage set.
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();
                        // Mode is switched before IsEnabled becomes true, which is when
                        // StreamColor sets start to take effect.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STREAM;
                        newTaskID++;
                        this.IsEnabled = true;
                        break;
                    }
                case MB_StreamPageCmd.CLOSE:
                    {
                        // CLOSE leaves MB_Mode and the stored stream settings unchanged.
                        mre.Reset();
                        this.IsEnabled = false;
                        break;
                    }
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is queued and writeAddr does not move when conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                // Direction goes in cell 3; cells 6 and 7 are not written here and keep the row's
                // previous contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StreamColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StreamColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StreamColor.Color.B;
                // Cells are written out of index order, which is harmless because all of them
                // target the same row before writeAddr advances.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Speed is split low byte first: 300 gives 44 in cell 4 and 1 in cell 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // Advance then wrap keeps writeAddr in 0 to 511: 511 becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
