/*
 * Exposes the steady-light settings, a custom-colour flag and an RGB colour, stored in
 * NavigationViewModel.Instance.mixCircle.normally, and packs them into a device report. The
 * properties act directly on that shared struct. A colour change increments newTaskID and raises
 * NormallyColor, while setting the flag always increments newTaskID. OPEN starts the page thread
 * once, sets MC_Mode to NORMALLY and enables the page. PageThread_Proc writes one send-buffer row
 * with the mode code, flag and colour, and CLOSE resets mre and disables the page.
 */
namespace RenraDex.Keyboard.SK68
{
    using System;
    using System.Windows.Media;

    /// <summary>
    ///  常亮的ViewModel
    /// </summary>
    public class MC_NormallyViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Holds the instance made on the first read of Instance.
        /// </summary>
        private static MC_NormallyViewModel singleton;

        /// <summary>
        /// 单例模式 
        /// </summary>
        public static MC_NormallyViewModel Instance
        {
            get
            {
                // Creates the instance lazily on first access. The public setter and public
                // constructor allow other instances, all of which share the same
                // mixCircle.normally data.
                if (singleton == null)
                {
                    singleton = new MC_NormallyViewModel();
                }

                return singleton;
            }

            set { singleton = value; }
        }

        // 构造
        public MC_NormallyViewModel()
        {
        }
        /// <summary>
        /// 常亮颜色
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get
            {
                // Returns a new opaque brush from the stored bytes on every read, so the stored
                // colour can only change through the setter.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r, 
                                                         NavigationViewModel.Instance.mixCircle.normally.g, 
                                                         NavigationViewModel.Instance.mixCircle.normally.b));
            }
            set
            {
                // Alpha is ignored: a colour that differs only in alpha is neither written nor
                // notified.
                if ((NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R)
                    || (NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G)
                    || (NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;
                    // Raises the notification only after all three channels are stored, so a bound
                    // view rereads a complete colour.
                    OnPropertyChanged("NormallyColor");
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
                return NavigationViewModel.Instance.mixCircle.normally.isCustomRGB;
            }
            set
            {
                // The value is written and counted on every set, including when it is the same.
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// 初始化命令运行方法 
        /// </summary>
        /// <param name="parameter">命令参数  </param>
        public override void LoadedCmd_Execute(object parameter)
        {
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
            // Parsing ignores case; unknown names, null or a non-string parameter throw instead of
            // reaching the default branch.
            switch ((MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true))
            {
                case MC_NormallyPageCmd.OPEN: //打开页面 
                    // The page thread is made once; later OPENs only reuse it through mre.Set.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_NormallyPageCmd.CLOSE:
                    // CLOSE reverses only mre and IsEnabled; MC_Mode and the stored colour are
                    // left as they are.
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
            // No row is written when conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                // Byte 3 carries the steady-light mode code. Bytes 4 and 5 are not written for
                // this mode and keep the row's previous contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 7;

                // Byte 8 is the custom-colour flag, followed by red, green and blue in bytes 9 to
                // 11.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;

                // Moves to the next row and wraps at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
