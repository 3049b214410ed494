/*
 * Connects one lighting effect's settings page to the speed, color and custom-color flag held in
 * NavigationViewModel.Instance.mixButtom.fps, and packs them into rows of the connected device's
 * send buffer. The properties read and write that shared record directly, and changes to it
 * increment newTaskID. Loading the page runs OPEN, which prepares the page thread once, sets mre,
 * selects MB_MODE_CMD.FPS as MB_Mode and enables the page; CLOSE resets mre and disables it.
 * PageThread_Proc copies the current values into the next buffer row.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// 流光设置 数据上下文类
    /// </summary>
    public class MB_FpsViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first get; assigning null makes the next get build a new one.
        /// </summary>
        private static MB_FpsViewModel _instance = null;
        public static MB_FpsViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_FpsViewModel();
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
        public int FpsSpeed
        {
            // Stored as a ushort, so reads fall in 0 to 65535; the setter narrows with a ushort
            // cast and increments newTaskID only when the given value differs from the stored one.
            get { return NavigationViewModel.Instance.mixButtom.fps.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.fps.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.fps.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 颜色
        /// 自定义颜色使用
        /// </summary>
        public System.Windows.Media.SolidColorBrush FpsColor
        {
            // Each read builds a new opaque brush from the stored r, g and b, so editing the
            // returned brush changes nothing stored. Writes are dropped while IsEnabled is false,
            // that is before OPEN or after CLOSE, and only an RGB difference stores anything; the
            // incoming alpha is ignored.
            get { return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.fps.r, NavigationViewModel.Instance.mixButtom.fps.g, NavigationViewModel.Instance.mixButtom.fps.b)); }
            set
            {
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.fps.r != value.Color.R || NavigationViewModel.Instance.mixButtom.fps.g != value.Color.G || NavigationViewModel.Instance.mixButtom.fps.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.fps.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.fps.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.fps.b = value.Color.B;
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
            // This setter stores the value and increments newTaskID even when the value is
            // unchanged.
            get { return NavigationViewModel.Instance.mixButtom.fps.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.fps.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// 页面初始化命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MB_FpsPageCmd.OPEN.ToString());
        }

        #region 页面命令
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MB_FpsPageCmd member, matched ignoring case;
            // a non-string fails the cast, an unknown name makes Enum.Parse throw, and a parsed
            // value other than OPEN or CLOSE does nothing.
            switch ((MB_FpsPageCmd)Enum.Parse(typeof(MB_FpsPageCmd), (string)parameter, true))
            {
                case MB_FpsPageCmd.OPEN:
                    {
                        // PageThreadInit(30) runs only while tPage is null, so reopening after
                        // tPage is set does not initialise again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.FPS;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_FpsPageCmd.CLOSE:
                    {
                        // CLOSE keeps tPage and the stored settings; it only resets mre and clears
                        // IsEnabled, so FpsColor writes are dropped until the next OPEN.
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
            // Skipped while conn_index is -1. Otherwise the sendBuf.data row at writeAddr is
            // filled: columns 0 to 2 get fixed values, 4 and 5 the speed low byte then high byte,
            // 8 the custom-color flag, and 9 to 11 red, green and blue; columns 3, 6 and 7 keep
            // whatever they held. Speed 1000 gives 232 and 3, since 3 × 256 + 232 = 1000.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 22;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)FpsSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(FpsSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = FpsColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = FpsColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = FpsColor.Color.B;
                // writeAddr advances and wraps at 512, so after row 511 the next call writes row
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion
    }
}
