/*
 * Edits the APM gradient speed stored in NavigationViewModel.Instance.mixCircle.apmGradient and
 * queues it as a row in the active device's send buffer. StreamSpeed writes straight into that
 * shared structure and bumps newTaskID when the value changes. OPEN starts the page thread once,
 * signals mre, selects APM_GRADIENT as MC_Mode and enables the page, and CLOSE resets mre and
 * disables it. PageThread_Proc writes the speed into the row at writeAddr, then advances
 * writeAddr.
 */
using System;
using RenraDex.Helpers;
using System.Windows.Input;

namespace RenraDex.Keyboard.LT64
{
    /// <summary>
    /// APM渐变视图模型
    /// </summary>
    public class MC_ApmGradientViewModel : ViewModelBase
    {
        /// <summary>
        /// Null until Instance is first read. The setter can replace it.
        /// </summary>
        static MC_ApmGradientViewModel instance;

        /// <summary>
        /// 单例化
        /// </summary>
        public static MC_ApmGradientViewModel Instance
        {
            get
            {
                // Builds the instance on first read. After null is assigned, the next read builds
                // a new one.
                if (instance == null)
                {
                    instance = new MC_ApmGradientViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// 速度
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apmGradient.speed1;
            }
            set
            {
                // Only a real change writes and bumps newTaskID. The cast to UInt16 keeps the low
                // 16 bits, so 65537 is stored as 1.
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 加载成功时执行
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// 命令（打开页面）能否执行
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            // Returns true for any parameter, even one PageCmd_Execute would fail to parse.
            return true;
        }

        /// <summary>
        /// 命令（打开页面）
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. Unknown names throw ArgumentException, and parameters that are
            // not strings throw InvalidCastException.
            switch ((MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true))
            {
                case MC_ApmGradientPageCmd.OPEN:
                    {
                        // The page thread is created on the first OPEN only. Later OPENs just
                        // signal mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        // Sets MC_Mode rather than MB_Mode, then bumps newTaskID as the setter
                        // does.
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_GRADIENT;
                        newTaskID++;

                        IsEnabled = true;
                        break;
                    }
                case MC_ApmGradientPageCmd.CLOSE:
                    {
                        // tPage is kept, so reopening resumes the same thread instead of creating
                        // one.
                        mre.Reset();

                        IsEnabled = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// 页面线程工作流程
        /// </summary>
        public override void PageThread_Proc()
        {
            // Nothing is written while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Only columns 0, 1, 3, 4 and 5 of the row are written here. The other columns
                // keep their earlier contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 1;
                // Little-endian speed: 1000 puts 232 in column 4 and 3 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((UInt16)StreamSpeed >> 8);

                // writeAddr wraps at 512, so after row 511 the next record overwrites row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
