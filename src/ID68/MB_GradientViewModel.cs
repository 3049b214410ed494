/*
 * Holds the gradient speed in NavigationViewModel.Instance.mixButtom.gradient and copies it into
 * rows of the active connection's send buffer. There is no color or isCustomRGB property here, so
 * speed is the only bound value. OPEN creates the page thread once, sets mre, sets MB_Mode to
 * GRADIENT, increments newTaskID and enables the page. CLOSE resets mre and disables it.
 */
using System;
using System.Windows;

namespace RenraDex.Keyboard.ID68
{
    public class MB_GradientViewModel : Helpers.ViewModelBase
    {
        #region 单例模式
        private static MB_GradientViewModel _instance = null;

        /// <summary>
        /// Lazy singleton: the first read constructs it. Assigning null makes the next read
        /// construct a new one.
        /// </summary>
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_GradientViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        #endregion

        #region 绑定属性

        #region 速度
        /// <summary>
        /// The stored ushort limits the getter to 0 to 65535. A set of 65536 differs from a stored
        /// 0, yet it is cast to 0. newTaskID increments only when the incoming int differs from the
        /// stored value.
        /// </summary>
        public int GradientSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.gradient.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #endregion

        #endregion

        #region 页面初始化
        /// <summary>
        /// 页面初始化
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading goes through the same OPEN branch as the page command.
            PageCmd.Execute("OPEN");
        }
        #endregion

        #region 页面按钮操作
        /// <summary>
        /// 页面按钮是否可执行
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// 页面按钮可执行内容
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The match ignores case, and an unknown name throws ArgumentException.
            MB_GradientPageCmd p = (MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true);

            switch (p)
            {
                case MB_GradientPageCmd.OPEN:
                    // PageThreadInit runs only on the first OPEN while tPage is null. Later OPENs
                    // just set mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MB_GradientPageCmd.CLOSE:
                    // tPage is kept, so reopening does not start another thread.
                    mre.Reset();
                    this.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 页面线程处理
        public override void PageThread_Proc()
        {
            // Without an active connection (conn_index -1) nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row writeAddr gets 8 and 5 in slots 0 and 1 and the speed in slots 4 and 5. Slot
                // 3 and all slots from 6 up are left as they are in that row.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // The mode byte is this page's constant 4, not read from the shared mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 4;
                // Low byte first: GradientSpeed 1000 (0x03E8) puts 232 in slot 4 and 3 in slot 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);
                // The write index moves on after the row is filled and wraps to 0 after 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
