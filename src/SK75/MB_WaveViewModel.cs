/*
 * Binds the wave lighting settings in NavigationViewModel.Instance.mixButtom.wave to the page and
 * queues them for the active device. Setters store into mixButtom.wave and increment the inherited
 * newTaskID counter. The speed and color setters do so only when a value changes, while
 * IsCustomRGB does so on every assignment. OPEN creates the page thread once, sets mre, selects
 * WAVE as the mode and enables the page, and CLOSE resets mre and disables it. PageThread_Proc
 * writes a fixed mode byte, speed, color flag and color into the next sendBuf row.
 */
using RenraDex.Helpers;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK75
{
    public class MB_WaveViewModel : ViewModelBase
    {
        private static MB_WaveViewModel _instance;

        /// <summary>
        /// Built on the first get; an assigned value, including null, replaces the shared instance.
        /// </summary>
        public static MB_WaveViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_WaveViewModel();
                }
                return MB_WaveViewModel._instance;
            }
            set
            {
                MB_WaveViewModel._instance = value;
            }
        }

        /// <summary>
        /// The ushort cast wraps out-of-range input, so -1 is stored as 65535; an unchanged value
        /// leaves newTaskID alone.
        /// </summary>
        public int WaveSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wave.speed1;
            }
            set
            {
                if (
                    NavigationViewModel.Instance.mixButtom.wave.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wave.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each get returns a new brush from the stored channels. Sets are ignored while IsEnabled
        /// is false and change nothing unless a channel differs.
        /// </summary>
        public SolidColorBrush WaveColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wave.r, NavigationViewModel.Instance.mixButtom.wave.g, NavigationViewModel.Instance.mixButtom.wave.b));
            }
            set
            {
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.wave.r != value.Color.R || NavigationViewModel.Instance.mixButtom.wave.g != value.Color.G || NavigationViewModel.Instance.mixButtom.wave.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.wave.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wave.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wave.b = value.Color.B;
                        newTaskID++;
                    }

                }
            }
        }
        /// <summary>
        /// Increments newTaskID on every assignment, even if the byte is unchanged.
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
                newTaskID++;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Load is routed through PageCmd with the OPEN name.
            this.PageCmd.Execute(MB_WavePageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; names outside MB_WavePageCmd make Enum.Parse throw.
            var viewCmd = (MB_WavePageCmd)System.Enum.Parse(typeof(MB_WavePageCmd), (string)parameter, true);
            switch (viewCmd)
            {
                case MB_WavePageCmd.OPEN:
                    {
                        // Only the first OPEN creates the thread, because tPage stays set
                        // afterwards.
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();
                        // The mode is set before IsEnabled is enabled; WaveColor sets arriving
                        // earlier are discarded.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WAVE;
                        newTaskID++;
                        this.IsEnabled = true;
                        break;
                    }
                case MB_WavePageCmd.CLOSE:
                    {
                        // CLOSE keeps MB_Mode and the wave settings.
                        mre.Reset();
                        this.IsEnabled = false;
                        break;
                    }
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index -1, no row is written and writeAddr is unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Cell 2 gets the constant 10 here, not mixButtom.mode; cells 3, 6 and 7 are left
                // as the row already held them.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 10;

                // Low byte first: a speed of 300 puts 44 in cell 4 and 1 in cell 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WaveSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WaveSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WaveColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WaveColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WaveColor.Color.B;

                // 512-row ring: writeAddr 511 advances to 512 and wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
