/*
 * Binds the settings in NavigationViewModel.Instance.mixButtom.wv to the page and queues them as a
 * row in the active connection's send buffer. Setters store into mixButtom.wv and increment the
 * inherited newTaskID counter. Speed and color do so only on a change, while IsCustomRGB does so
 * every time. OPEN creates the page thread once, sets mre, selects WV as the mode and enables the
 * page, and CLOSE resets mre and disables it. PageThread_Proc writes a fixed mode byte, speed,
 * color flag and color.
 */
using RenraDex.Helpers;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK75
{
    public class MB_WvViewModel : ViewModelBase
    {
        private static MB_WvViewModel _instance;

        /// <summary>
        /// Created on the first get; a set, including null, replaces the shared instance.
        /// </summary>
        public static MB_WvViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_WvViewModel();
                }
                return MB_WvViewModel._instance;
            }
            set
            {
                MB_WvViewModel._instance = value;
            }
        }

        /// <summary>
        /// Values are cast to ushort, so -1 is stored as 65535; an equal value leaves newTaskID
        /// unchanged.
        /// </summary>
        public int WvSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wv.speed1;
            }
            set
            {
                if (
                    NavigationViewModel.Instance.mixButtom.wv.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wv.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each get builds a new brush from r, g and b. Sets are dropped while IsEnabled is false
        /// and ignored when no channel differs.
        /// </summary>
        public SolidColorBrush WvColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wv.r, NavigationViewModel.Instance.mixButtom.wv.g, NavigationViewModel.Instance.mixButtom.wv.b));
            }
            set
            {
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.wv.r != value.Color.R || NavigationViewModel.Instance.mixButtom.wv.g != value.Color.G || NavigationViewModel.Instance.mixButtom.wv.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.wv.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wv.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wv.b = value.Color.B;
                        newTaskID++;
                    }

                }
            }
        }

        /// <summary>
        /// Every assignment increments newTaskID, whether or not the byte changed.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wv.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.wv.isCustomRGB = value;
                newTaskID++;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Load is routed through PageCmd using the OPEN name.
            this.PageCmd.Execute(MB_WvPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; names outside MB_WvPageCmd make Enum.Parse throw.
            var viewCmd = (MB_WvPageCmd)System.Enum.Parse(typeof(MB_WvPageCmd), (string)parameter, true);
            switch (viewCmd)
            {
                case MB_WvPageCmd.OPEN:
                    {
                        // Only the first OPEN creates the page thread, since tPage stays set
                        // afterwards.
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();
                        // The mode is set before the page is enabled; WvColor sets made earlier
                        // are discarded.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WV;
                        newTaskID++;
                        this.IsEnabled = true;
                        break;
                    }
                case MB_WvPageCmd.CLOSE:
                    {
                        // CLOSE keeps MB_Mode and the stored values.
                        mre.Reset();
                        this.IsEnabled = false;
                        break;
                    }
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1, no row is written and writeAddr stays where it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Cell 2 gets the constant 16 here, not mixButtom.mode; cells 3, 6 and 7 keep
                // whatever the row held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 16;

                // Low byte first: a speed of 300 writes 44 to cell 4 and 1 to cell 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WvSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WvSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WvColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WvColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WvColor.Color.B;

                // The ring holds 512 rows: 511 advances to 512 and wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
