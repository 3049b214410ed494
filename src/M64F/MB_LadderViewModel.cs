/*
 * Connects a settings page to the speed, color, custom-color flag and direction held in
 * NavigationViewModel.Instance.mixButtom.ladder, and packs them into rows of the connected
 * device's send buffer. The properties read and write that shared record directly, and changes to
 * it increment newTaskID. Loading the page runs OPEN, which prepares the page thread once, sets
 * mre, selects MB_MODE_CMD.LADDER as MB_Mode and enables the page; CLOSE resets mre and disables
 * it. PageThread_Proc copies the current values, direction included, into the next buffer row.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// 流光设置 数据上下文类
    /// </summary>
    public class MB_LadderViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first get; assigning null makes the next get build a new one.
        /// </summary>
        private static MB_LadderViewModel _instance = null;
        public static MB_LadderViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_LadderViewModel();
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
        public int LadderSpeed
        {
            // Reads give the stored ushort, 0 to 65535; the setter narrows with a ushort cast and
            // increments newTaskID only when the given value differs from the stored one.
            get { return NavigationViewModel.Instance.mixButtom.ladder.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.ladder.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ladder.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 颜色
        /// 自定义颜色使用
        /// </summary>
        public System.Windows.Media.SolidColorBrush LadderColor
        {
            // Each read builds a new opaque brush from the stored r, g and b, so editing the
            // returned brush changes nothing stored. Writes are dropped while IsEnabled is false,
            // that is before OPEN or after CLOSE, and only an RGB difference stores anything; the
            // incoming alpha is ignored.
            get { return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.ladder.r, NavigationViewModel.Instance.mixButtom.ladder.g, NavigationViewModel.Instance.mixButtom.ladder.b)); }
            set
            {
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.ladder.r != value.Color.R || NavigationViewModel.Instance.mixButtom.ladder.g != value.Color.G || NavigationViewModel.Instance.mixButtom.ladder.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.ladder.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.ladder.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.ladder.b = value.Color.B;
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
            // Stores any byte and increments newTaskID even when the value is unchanged.
            get { return NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// 方向
        /// (0:正向 1:反向)
        /// </summary>
        public byte Dir
        {
            // Any byte is accepted and stored, and newTaskID increments on every set;
            // PageThread_Proc sends it in column 3, which only this page writes among its row
            // columns.
            get { return NavigationViewModel.Instance.mixButtom.ladder.dir; }
            set
            {
                NavigationViewModel.Instance.mixButtom.ladder.dir = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// 页面初始化命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MB_LadderPageCmd.OPEN.ToString());
        }

        #region 页面命令
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MB_LadderPageCmd member, matched ignoring
            // case; a non-string fails the cast, an unknown name makes Enum.Parse throw, and a
            // parsed value other than OPEN or CLOSE does nothing.
            switch ((MB_LadderPageCmd)Enum.Parse(typeof(MB_LadderPageCmd), (string)parameter, true))
            {
                case MB_LadderPageCmd.OPEN:
                    {
                        // PageThreadInit(30) runs only while tPage is null, so reopening after
                        // tPage is set does not initialise again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        // The mode is set and newTaskID incremented before IsEnabled turns true,
                        // so color writes are accepted only after the page has been switched to
                        // LADDER.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.LADDER;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_LadderPageCmd.CLOSE:
                    {
                        // CLOSE keeps tPage and the stored settings; it only resets mre and clears
                        // IsEnabled, so LadderColor writes are dropped until the next OPEN.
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
            // fixed values in columns 0 to 2, Dir in 3, the speed low and high bytes in 4 and 5,
            // the custom-color flag in 8 and red, green, blue in 9 to 11; columns 6 and 7 keep
            // whatever they held. Speed 2000 gives 208 and 7, since 7 × 256 + 208 = 2000.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LadderSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LadderSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LadderColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LadderColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LadderColor.Color.B;
                // writeAddr advances and wraps at 512, so after row 511 the next call writes row
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion
    }
}
