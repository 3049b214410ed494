/*
 * Exposes the stream lighting speed stored in NavigationViewModel.Instance.mixCircle.stream and
 * packs it into a device report. The speed property works directly on that shared struct and
 * increments newTaskID only when the value changes. OPEN starts the page thread once, sets MC_Mode
 * to STREAM and enables the page. PageThread_Proc writes one row into the connected device's send
 * buffer, and CLOSE resets mre and disables the page.
 */
namespace RenraDex.Keyboard.SK68
{
    using System;

    /// <summary>
    ///  流光（只允许改变循环速度）的ViewModel
    /// </summary>
    public class MC_StreamViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Reads of Instance create this on first use; the setter replaces it.
        /// </summary>
        private static MC_StreamViewModel singleton;

        /// <summary>
        /// 单例模式 
        /// </summary>
        public static MC_StreamViewModel Instance
        {
            get
            {
                if (singleton == null)
                {
                    singleton = new MC_StreamViewModel();
                }

                return singleton;
            }

            set { singleton = value; }
        }
 
        // 构造
        public MC_StreamViewModel()
        {
        }
        /// <summary>
        /// 流光速度  若速度要改变需要发完整的流光模式  
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.stream.speed1;
            }

            set
            {
                // Skips the write when the int already equals the stored ushort. Otherwise the
                // cast keeps the low 16 bits, so 65535 stays 65535 but 65536 becomes 0.
                if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.stream.speed1 = (ushort)value;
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
            // Page load becomes an OPEN command.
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
            // Case-insensitive parse; null, a non-string parameter or an unknown name throws.
            switch ((MC_StreamPageCmd)Enum.Parse(typeof(MC_StreamPageCmd), (string)parameter, true))
            {
                case MC_StreamPageCmd.OPEN: //打开页面 
                    // The page thread is created only once, on the first OPEN.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_StreamPageCmd.CLOSE:
                    // CLOSE leaves MC_Mode set to STREAM until another page's OPEN replaces it.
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
            // Nothing is written while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                // Mode code written for stream.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 5;

                // Speed is written low byte then high byte: 256 gives byte 4 = 0 and byte 5 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                // Wraps the row index at 512, so the buffer is reused as a ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
