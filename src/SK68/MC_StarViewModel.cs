/*
 * Exposes the star lighting speed stored in NavigationViewModel.Instance.mixCircle.star and packs
 * it into a device report. The speed property reads and writes that shared struct and increments
 * newTaskID only on a real change. OPEN starts the page thread once, sets MC_Mode to STAR and
 * enables the page. PageThread_Proc writes one send-buffer row for the connected device, and CLOSE
 * resets mre and disables the page.
 */
namespace RenraDex.Keyboard.SK68
{
    using System;

    /// <summary>
    ///  星光的ViewModel
    /// </summary>
    public class MC_StarViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created Instance.
        /// </summary>
        private static MC_StarViewModel singleton;

        /// <summary>
        /// 单例模式 
        /// </summary>
        public static MC_StarViewModel Instance
        {
            get
            {
                if (singleton == null)
                {
                    singleton = new MC_StarViewModel();
                }

                return singleton;
            }

            set { singleton = value; }
        }
        
        // 构造
        public MC_StarViewModel()
        {
        }
        /// <summary>
        /// 星光速度
        /// </summary>
        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.star.speed1;
            }

            set
            {
                // The value is compared as an int before the ushort cast; storing 65536 keeps only
                // the low 16 bits, giving 0.
                if (NavigationViewModel.Instance.mixCircle.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.star.speed1 = (ushort)value;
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
            // Loading the page issues OPEN through the command.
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
            // Parsing is case-insensitive; any name not in MC_StarPageCmd makes Enum.Parse throw.
            switch ((MC_StarPageCmd)Enum.Parse(typeof(MC_StarPageCmd), (string)parameter, true))
            {
                case MC_StarPageCmd.OPEN: //打开页面 
                    // Only the first OPEN calls PageThreadInit; later ones reuse the page thread.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STAR;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_StarPageCmd.CLOSE:
                    // Leaves MC_Mode and the star speed untouched.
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
            // Skipped when conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                // This is the mode code written for star. Byte 2 and bytes 6 to 11 are not set by
                // this method.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 6;

                // Speed is written little-endian: 1000 (0x03E8) gives byte 4 = 0xE8 and byte 5 =
                // 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);

                // Advances the ring buffer: writeAddr wraps to 0 after 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
