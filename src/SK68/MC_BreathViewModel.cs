/*
 * Exposes the breath lighting settings (speed, custom-colour flag and RGB colour) held in
 * NavigationViewModel.Instance.mixCircle.breath, and packs them into a device report. The
 * properties read and write that shared struct directly, so this view model keeps no copy of its
 * own. Each real change to speed or colour increments newTaskID. OPEN starts the page thread once,
 * sets MC_Mode to BREATH and enables the page. PageThread_Proc then writes one row into the
 * connected device's send buffer from the current values, and CLOSE resets mre and disables the
 * page.
 */
namespace RenraDex.Keyboard.SK68
{
    using System;
    using System.Windows.Media;

    /// <summary>
    ///  呼吸的ViewModel
    /// </summary>
    public class MC_BreathViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing store for Instance; it stays null until the first read of Instance.
        /// </summary>
        private static MC_BreathViewModel singleton;

        /// <summary>
        /// 单例模式 
        /// </summary>
        public static MC_BreathViewModel Instance
        {
            // Creates the instance lazily on first access, and later reads return the same object
            // until the setter replaces it. The constructor is public, so other instances can
            // still be made with new.
            get
            {
                if (singleton == null)
                {
                    singleton = new MC_BreathViewModel();
                }

                return singleton;
            }

            set { singleton = value; }
        }
        // 构造
        public MC_BreathViewModel()
        {
        }
        /// <summary>
        /// 呼吸速度
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.speed1;
            }

            // Compares the int against the stored ushort before casting, so only a different value
            // is written and increments newTaskID.
            set
            {
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    // The cast keeps the low 16 bits: 70000 becomes 4464 and -1 becomes 65535, so
                    // the getter always returns 0 to 65535.
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 呼吸颜色
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get
            {
                // Builds a new brush from the stored r, g and b on every read, with alpha 255 from
                // FromRgb. Edits to the returned brush do not reach the stored bytes.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r, 
                                                         NavigationViewModel.Instance.mixCircle.breath.g, 
                                                         NavigationViewModel.Instance.mixCircle.breath.b));
            }
            set
            {
                // Only the red, green and blue channels are compared and stored. A value that
                // differs only in alpha changes nothing and does not increment newTaskID.
                if ((NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R)
                    || (NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G)
                    || (NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;
                }
                
            }
        }

        /// <summary>
        /// 是否自定义颜色
        /// </summary>
        public byte IsCustomRGB 
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.isCustomRGB;
            }
            set
            {
                // Unlike the speed and colour setters, this stores the value and increments
                // newTaskID even when the value is unchanged.
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// 初始化命令运行方法 
        /// </summary>
        /// <param name="parameter">命令参数  </param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load is routed through the same command as an explicit OPEN.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// 页面命令处理方法是否能执行 
        /// </summary>
        /// <param name="parameter">命令参数  </param>
        /// <returns>能否执行  </returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 页面命令处理方法 
        /// </summary>
        /// <param name="parameter">命令参数  </param>
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" and "OPEN" both match. A name outside
            // MC_BreathPageCmd makes Enum.Parse throw, and a non-string parameter fails the cast.
            switch ((MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true))
            {
                case MC_BreathPageCmd.OPEN: //打开页面 
                    // The page thread is set up only the first time; later OPENs reuse it and just
                    // call mre.Set again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();
                    // Marks breath as the active mode in the shared NavigationViewModel, which the
                    // other mode pages also overwrite on their own OPEN.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BreathPageCmd.CLOSE:
                    // Undoes OPEN by resetting the same mre that OPEN set; the thread created by
                    // PageThreadInit is kept for the next OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }     

        /// <summary>
        /// 页面子线程处理过程 
        /// </summary>
        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no device is selected, and then nothing is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills row writeAddr of the connected device's send buffer. Bytes 2, 6 and 7 are
                // not set here and keep whatever the row already held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                // Byte 3 is the mode code written for breath.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 3;

                // Speed goes out little-endian: 300 (0x012C) gives byte 4 = 0x2C and byte 5 =
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                // Each of these three reads builds a fresh brush through the BreathColor getter.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;

                // Advances the write position and wraps it at 512, so the buffer is used as a
                // ring: after row 511 the next row is 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
