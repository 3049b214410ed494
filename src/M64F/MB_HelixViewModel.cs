/*
 * Connects a settings page to the speed, color and custom-color flag held in
 * NavigationViewModel.Instance.mixButtom.helix, and packs them into rows of the connected device's
 * send buffer. The properties read and write that shared record directly, and changes to it
 * increment newTaskID. Loading the page runs OPEN, which prepares the page thread once, sets mre,
 * selects MB_MODE_CMD.HELIX as MB_Mode and enables the page; CLOSE resets mre and disables it.
 * PageThread_Proc copies the current values into the next buffer row.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// 流光设置 数据上下文类
    /// </summary>
    public class MB_HelixViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first get; assigning null makes the next get build a new one.
        /// </summary>
        private static MB_HelixViewModel _instance = null;
        public static MB_HelixViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_HelixViewModel();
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
        public int HelixSpeed
        {
            // Reads return the stored ushort, 0 to 65535; the setter narrows with a ushort cast
            // and increments newTaskID only when the given value differs from the stored one.
            get { return NavigationViewModel.Instance.mixButtom.helix.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.helix.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.helix.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 颜色
        /// 自定义颜色使用
        /// </summary>
        public System.Windows.Media.SolidColorBrush HelixColor
        {
            // Every read returns a fresh opaque brush built from the stored r, g and b, so
            // changing that brush does not change the stored color. The setter does nothing while
            // IsEnabled is false and stores only when red, green or blue differs; alpha is never
            // stored.
            get { return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.helix.r, NavigationViewModel.Instance.mixButtom.helix.g, NavigationViewModel.Instance.mixButtom.helix.b)); }
            set
            {
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.helix.r != value.Color.R || NavigationViewModel.Instance.mixButtom.helix.g != value.Color.G || NavigationViewModel.Instance.mixButtom.helix.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.helix.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.helix.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.helix.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// 是否为自定义颜色
        /// 0 不使用自定义颜色
        /// 1 使用自定义颜色
        /// </summary>
        public byte IsCustomRGB
        {
            // Stores any byte and increments newTaskID on every set, including a set to the
            // current value.
            get { return NavigationViewModel.Instance.mixButtom.helix.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.helix.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// 页面初始化命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MB_HelixPageCmd.OPEN.ToString());
        }

        #region 页面命令
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Requires a string naming a MB_HelixPageCmd member, case ignored; a non-string fails
            // the cast, an unknown name makes Enum.Parse throw, and a parsed value other than OPEN
            // or CLOSE does nothing.
            switch ((MB_HelixPageCmd)Enum.Parse(typeof(MB_HelixPageCmd), (string)parameter, true))
            {
                case MB_HelixPageCmd.OPEN:
                    {
                        // PageThreadInit(30) is reached only while tPage is null, so repeated
                        // OPENs after tPage is set skip it.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        // OPEN also increments newTaskID, so the counter moves on every open even
                        // when no setting changed.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.HELIX;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_HelixPageCmd.CLOSE:
                    {
                        // CLOSE leaves tPage and the stored settings in place; after it,
                        // HelixColor writes are ignored until the next OPEN.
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
            // Skipped while conn_index is -1. Otherwise the sendBuf.data row at writeAddr gets
            // fixed values in columns 0 to 2, the speed low and high bytes in 4 and 5, the
            // custom-color flag in 8 and red, green, blue in 9 to 11; columns 3, 6 and 7 are left
            // as they were. Speed 500 gives 244 and 1, since 256 + 244 = 500.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 23;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)HelixSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(HelixSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = HelixColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = HelixColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = HelixColor.Color.B;
                // writeAddr advances and wraps at 512, so after row 511 the next call writes row
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion
    }
}
