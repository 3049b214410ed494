/*
 * Connects a settings page to the speed held in NavigationViewModel.Instance.mixButtom.gradient
 * and packs it into rows of the connected device's send buffer. GradientSpeed reads and writes
 * that shared record directly and increments newTaskID when it changes. Loading the page runs
 * OPEN, which prepares the page thread once, sets mre, selects MB_MODE_CMD.GRADIENT as MB_Mode and
 * enables the page; CLOSE resets mre and disables it. PageThread_Proc copies the current speed
 * into the next buffer row.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// 流光设置 数据上下文类
    /// </summary>
    public class MB_GradientViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first get; a replaced instance, or a new one after assigning null, is
        /// what later gets return.
        /// </summary>
        private static MB_GradientViewModel _instance = null;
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

        /// <summary>
        /// 速度
        /// </summary>
        public int GradientSpeed
        {
            // Stored through a ushort cast; newTaskID moves only when the given value differs from
            // the stored one.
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

        /// <summary>
        /// 页面初始化命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MB_GradientPageCmd.OPEN.ToString());
        }

        #region 页面命令
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter is matched to a MB_GradientPageCmd name ignoring case; an
            // unknown name makes Enum.Parse throw, and a parsed value other than OPEN or CLOSE
            // does nothing.
            switch ((MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true))
            {
                case MB_GradientPageCmd.OPEN:
                    {
                        // The page thread is initialised with 30 only while tPage is null, so a
                        // later OPEN skips this.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_GradientPageCmd.CLOSE:
                    {
                        // CLOSE keeps tPage and the stored speed, only resetting mre and clearing
                        // IsEnabled.
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }
        #endregion

        #region 页面线程
        public override void PageThread_Proc()
        {
            // Skipped while conn_index is -1. Column 2 takes mixButtom.mode as it is at write time
            // rather than a fixed value, and columns 4 and 5 get the speed low byte then high
            // byte; speed 300 gives 44 and 1. Only columns 0, 1, 2, 4 and 5 of the row are
            // written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);
                // The write position then wraps at 512, so row 511 is followed by row 0 on the
                // next call.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
