/*
 * Exposes the gradient lighting speed stored in NavigationViewModel.Instance.mixCircle.gradient
 * and packs it into a device report. The speed property reads and writes that shared struct
 * directly and increments newTaskID only when the value changes. OPEN starts the page thread once,
 * sets MC_Mode to GRADIENT and enables the page. PageThread_Proc writes one send-buffer row for
 * the connected device, and CLOSE resets mre and disables the page.
 */
namespace RenraDex.Keyboard.SK68
{
    using System;

    /// <summary>
    ///  渐变的ViewModel
    /// </summary>
    public class MC_GradientViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Holds the lazily created instance returned by Instance; the setter can replace it.
        /// </summary>
        private static MC_GradientViewModel singleton;

        /// <summary>
        /// 单例模式 
        /// </summary>
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (singleton == null)
                {
                    singleton = new MC_GradientViewModel();
                }

                return singleton;
            }

            set { singleton = value; }
        }
        // 构造
        public MC_GradientViewModel()
        {
        }
        /// <summary>
        /// 渐变速度
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.gradient.speed1;
            }

            set
            {
                // The int is compared before the ushort cast, so a new value is written once.
                // Out-of-range values keep their low 16 bits, so 65537 is stored as 1.
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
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
            // Case-insensitive parse; an unknown name or a non-string parameter throws before any
            // case runs.
            switch ((MC_GradientPageCmd)Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true))
            {
                case MC_GradientPageCmd.OPEN: //打开页面 
                    // PageThreadInit runs only while tPage is null, so repeated OPENs reuse the
                    // first page thread.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_GradientPageCmd.CLOSE:
                    // CLOSE only resets mre and clears IsEnabled; MC_Mode keeps GRADIENT until
                    // another page's OPEN changes it.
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
            // Writes nothing when conn_index is -1, which means no device is selected.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                // The mode byte comes from the shared MC_Mode rather than a literal. It holds
                // GRADIENT only while no other page's OPEN has replaced it.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MC_Mode;

                // Speed is written little-endian: 513 (0x0201) gives byte 4 = 1 and byte 5 = 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);

                // The row index wraps at 512, turning the buffer into a ring of 512 reports.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
