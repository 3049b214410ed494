/*
 * Backs the moving line-and-dot lighting page in the same way as the donut page. The bound
 * properties read and write NavigationViewModel.Instance.mixButtom.fps, and each effective change
 * increments newTaskID. OPEN initializes the page thread once, sets mre, sets MB_Mode to FPS and
 * enables color edits; CLOSE resets mre and disables them. PageThread_Proc writes speed, the
 * custom-RGB flag and color into one row of the active connection's HID send buffer and advances
 * the write index around 512 rows.
 */
using RenraDex.Helpers;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.M75F
{
    public class MB_FpsViewModel : ViewModelBase
    {
        #region 构造函数

        /// <summary>
        /// The Instance getter creates this lazily on first read. The setter replaces it, and a
        /// null assignment makes the next read create a new instance.
        /// </summary>
        private static MB_FpsViewModel _instance;

        /// <summary>单例实例
        /// 
        /// </summary>
        public static MB_FpsViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_FpsViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }

        }

        #endregion

        #region 控件绑定属性

        /// <summary>线点移动速度
        /// 
        /// </summary>
        public int FpsSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.fps.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.fps.speed1 != value)
                {
                    // Only the low 16 bits of the int are kept by the ushort cast, so 65537
                    // becomes 1. newTaskID moves only when the stored value changed.
                    NavigationViewModel.Instance.mixButtom.fps.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>线点移动颜色
        /// 
        /// </summary>
        public SolidColorBrush FpsColor
        {
            get
            {
                // Every read builds a new opaque brush from the stored r, g and b bytes, so alpha
                // is always 255.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.fps.r, NavigationViewModel.Instance.mixButtom.fps.g, NavigationViewModel.Instance.mixButtom.fps.b));
            }
            set
            {
                // Colors assigned while IsEnabled is false are ignored. A change in any single
                // channel stores all three channels and increments newTaskID once.
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.fps.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.fps.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.fps.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.fps.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.fps.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.fps.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>是否自定义RGB
        /// 
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.fps.isCustomRGB;
            }
            set
            {
                // This setter increments newTaskID on every assignment, even when the flag is
                // unchanged, unlike the speed and color setters.
                NavigationViewModel.Instance.mixButtom.fps.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

        #region Cmd

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page goes through the same OPEN branch as an explicit OPEN command.
            base.PageCmd.Execute("OPEN");
            
       }


        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {

            // The parameter must be a string naming an MB_FpsPageCmd member and is matched
            // case-insensitively. Unknown or null names make Enum.Parse throw, and a non-string
            // parameter fails the cast.
            MB_FpsPageCmd _update = (MB_FpsPageCmd)System.Enum.Parse(typeof(MB_FpsPageCmd), (string)parameter, true);
            switch (_update)
            {
                case MB_FpsPageCmd.OPEN:
                    // The page thread is initialized only on the first OPEN; reopening after CLOSE
                    // just sets mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.FPS;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_FpsPageCmd.CLOSE:
                    // CLOSE resets mre and clears IsEnabled, so later color assignments are
                    // dropped until the next OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;

            }
        }
        #endregion
        #region
        /// <summary>CMD通讯线程主体代码
        /// 
        /// </summary>
        public override void PageThread_Proc()
        {

            // Nothing is packed while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // The row layout matches the donut page except that byte 2 holds 22. Bytes 4 and 5
                // carry the speed, byte 8 the custom-RGB flag and bytes 9 to 11 the color; bytes
                // 3, 6 and 7 are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 22;
                // The speed is written low byte first. For example, speed 1000 (0x03E8) gives byte
                // 4 = 0xE8 and byte 5 = 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.FpsSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.FpsSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.FpsColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.FpsColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.FpsColor.Color.B;
                // The index is advanced only after the row is filled, and modulo 512 wraps it from
                // 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
