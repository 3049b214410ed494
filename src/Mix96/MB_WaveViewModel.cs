/*
 * Binds the wave effect's speed, colour and colour-scheme byte to
 * NavigationViewModel.Instance.mixButtom.wave and has its page thread write them as one row into
 * the HID send buffer of the connection chosen by conn_index. Each setter stores into the shared
 * wave settings and bumps newTaskID. OPEN starts the page thread once, calls mre.Set() and sets
 * MB_Mode to WAVE. CLOSE calls mre.Reset() and clears IsEnabled, which also makes the colour
 * setter ignore input. PageThread_Proc reads the same properties back when it builds the row.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.Mix96
{
    public class MB_WaveViewModel : Helpers.ViewModelBase
    {
        private static MB_WaveViewModel _Instance;
        /// <summary>
        /// Created on first read; assigning null makes the next read build a new instance.
        /// </summary>
        public static MB_WaveViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_WaveViewModel();
                }
                return _Instance;
            }

            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// 速度
        /// </summary>
        public int WaveSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.wave.speed1; }
            set
            {
                // The int is compared before the ushort cast, so out-of-range values wrap on
                // store: setting 65536 counts as a change and stores 0.
                if (NavigationViewModel.Instance.mixButtom.wave.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wave.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 颜色
        /// </summary>
        public SolidColorBrush WaveColor
        {
            get
            {
                // A new brush is built from the stored r, g and b on every read; Color.FromRgb
                // fixes alpha at 255, so the result is always opaque.
                return new SolidColorBrush(Color.FromRgb(
                    NavigationViewModel.Instance.mixButtom.wave.r,
                    NavigationViewModel.Instance.mixButtom.wave.g,
                    NavigationViewModel.Instance.mixButtom.wave.b));
            }
            set
            {
                // Colour changes are dropped while IsEnabled is false, so a colour pushed before
                // OPEN or after CLOSE leaves the stored colour and newTaskID untouched.
                if (IsEnabled)
                {
                    // Only R, G and B are compared and stored, and the brush's alpha is ignored;
                    // newTaskID moves only when at least one channel differs.
                    if (NavigationViewModel.Instance.mixButtom.wave.r != value.Color.R
                        || NavigationViewModel.Instance.mixButtom.wave.g != value.Color.G
                        || NavigationViewModel.Instance.mixButtom.wave.b != value.Color.B)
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
        /// 配色方案
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wave.isCustomRGB;
            }
            set
            {
                // No equality check here: every set bumps newTaskID.
                NavigationViewModel.Instance.mixButtom.wave.isCustomRGB = value;
                newTaskID++;
            }
        }

        #region 页面控制指令

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(Lan.Instance["16800"]);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an MB_WavePageCmd member, matched without
            // regard to case, or the cast or the parse throws.
            MB_WavePageCmd param = (MB_WavePageCmd)Enum.Parse(typeof(MB_WavePageCmd), (string)parameter, true);
            switch (param)
            {
                case MB_WavePageCmd.OPEN:
                    // tPage survives CLOSE, so only the first OPEN starts the page thread and
                    // later ones just call mre.Set().
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WAVE;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_WavePageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:

                    break;
            }
        }

        /// <summary>
        /// 页面线程
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)//HID键盘设备已连接
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Unlike the stream and wind pages, byte 2 is the fixed value 0x0A rather than
                // mixButtom.mode, and byte 3 is not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x0A;
                // The speed goes in bytes 4–5, low byte first: speed 1000 (0x03E8) gives 0xE8 then
                // 0x03. Bytes 6 and 7 are skipped and keep what the row last held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WaveSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WaveSpeed >> 8);
                // Byte 8 carries IsCustomRGB and bytes 9–11 the colour; each WaveColor read builds
                // its own brush from the stored channels.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WaveColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WaveColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WaveColor.Color.B;
                // Advance the write index and wrap it at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
