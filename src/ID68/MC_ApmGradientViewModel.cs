/*
 * Holds the speed of the gradient effect in the shared
 * NavigationViewModel.Instance.mixCircle.apmGradient fields and writes it as one output row for
 * the connected device. StreamSpeed reads and writes the shared speed field and increments
 * newTaskID when the value changes. OPEN starts the page thread once, signals mre, selects
 * APM_GRADIENT in MC_Mode and enables the page; CLOSE resets mre and disables it. PageThread_Proc
 * fills the row at writeAddr and moves that index around a 512-row ring.
 */
using RenraDex.Helpers;
using RenraDex.Keyboard.ID68;
using System;

namespace RenraDex.Keyboard.ID68
{
    //幻光呼吸页面
    public class MC_ApmGradientViewModel : ViewModelBase
    {
        #region 单例
        /// <summary>
        /// Created on the first read of Instance; the public setter can replace it, and later reads
        /// return the replacement.
        /// </summary>
        private static MC_ApmGradientViewModel instance = null;
        public MC_ApmGradientViewModel() { }        //构造函数
        public static MC_ApmGradientViewModel Instance
        {
            get
            {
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
        #endregion

        #region 速度
        /// <summary>
        /// Stored as a ushort, so a set keeps only the low 16 bits. Setting the value already
        /// stored changes nothing, newTaskID included. Unlike the wave page's color, no IsEnabled
        /// check guards this setter.
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apmGradient.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #endregion

        #region 页面事件与方法
        /// <summary>
        /// 载入页面时执行一次
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Starts the page in the state CLOSE leaves: mre reset and IsEnabled false.
            PageCmd.Execute(ApplicationString.CLOSE);
        }

        /// <summary>
        /// 检测页面命令参数的完整性合法性
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 按钮事件
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // Matched case-insensitively; a non-string parameter or an unknown name throws.
            switch ((MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true))
            {
                case MC_ApmGradientPageCmd.OPEN:
                    {
                        if (tPage == null)
                        {
                            // Only the first OPEN creates the thread, with argument 30; tPage is
                            // never cleared here, so later OPENs reuse it.
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_GRADIENT;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MC_ApmGradientPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// 页面配置线程
        /// </summary>
        public override void PageThread_Proc()
        {
            // Skipped while conn_index is -1. Bytes 0, 1 and 3 are fixed, and bytes 4 and 5 carry
            // the speed low byte first: 1000 (0x03E8) gives 232, then 3.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // Wrapping at 512 makes row 511 be followed by row 0, so the buffer is used as a
                // ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
