/*
 * Stores the love-page speed, color and isCustomRGB byte in
 * NavigationViewModel.Instance.mixButtom.love and turns them into send-buffer rows for the active
 * connection. The properties do not cache anything, because every get and set goes to that shared
 * struct. Accepted edits increment newTaskID. OPEN starts the page thread if tPage is null, sets
 * mre, sets MB_Mode to LOVE and enables color edits. CLOSE resets mre and disables them.
 * PageThread_Proc writes one row and steps the shared write index.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    public class MB_LoveViewModel : Helpers.ViewModelBase
    {
        #region 单例模式
        private static MB_LoveViewModel _instance = null;

        /// <summary>
        /// Lazily constructed on first read. The setter can swap in another instance, or null,
        /// which is replaced on the next read.
        /// </summary>
        public static MB_LoveViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_LoveViewModel();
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
        /// Backed by a ushort, so reads fall in 0 to 65535. The int is compared before the cast,
        /// then truncated, so 65540 is stored as 4. newTaskID increments only when the value
        /// differs.
        /// </summary>
        public int LoveSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.love.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.love.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.love.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #endregion
        #region LOVE颜色
        /// <summary>
        /// A new opaque brush is built from the stored bytes on each read. Writes are dropped while
        /// IsEnabled is false, only changed colors increment newTaskID, and alpha is discarded.
        /// </summary>
        public SolidColorBrush LoveColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.love.r, NavigationViewModel.Instance.mixButtom.love.g, NavigationViewModel.Instance.mixButtom.love.b));
            }
            set
            {
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.love.r != value.Color.R || NavigationViewModel.Instance.mixButtom.love.g != value.Color.G || NavigationViewModel.Instance.mixButtom.love.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.love.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.love.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.love.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        #endregion
        #region RGB单色与自定义
        /// <summary>
        /// There is no change check, so rewriting the same byte still increments newTaskID. The
        /// value is sent in slot 8.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.love.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.love.isCustomRGB = value;
                newTaskID++;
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
            // Page load is handled as an OPEN command.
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
            // ignoreCase is true, so any casing of OPEN or CLOSE matches. An unknown string throws
            // ArgumentException.
            MB_LovePageCmd p = (MB_LovePageCmd)Enum.Parse(typeof(MB_LovePageCmd), (string)parameter, true);

            switch (p)
            {
                case MB_LovePageCmd.OPEN:
                    // Only the first OPEN, with tPage null, initialises the thread. Later ones
                    // reuse it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // The mode is switched and newTaskID incremented before IsEnabled allows color
                    // writes.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.LOVE;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MB_LovePageCmd.CLOSE:
                    // CLOSE keeps tPage, so the next OPEN skips PageThreadInit.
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
            // No row is written and writeAddr stays the same while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row writeAddr gets 8 and 5 in slots 0 and 1, this page's 20 in slot 2, speed in
                // slots 4 and 5, IsCustomRGB in slot 8 and the color in slots 9 to 11. Slots 3, 6
                // and 7 are left untouched.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 20;
                // Low byte first: LoveSpeed 600 (0x0258) puts 88 in slot 4 and 2 in slot 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LoveSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LoveSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each of the three LoveColor reads constructs its own brush from the same stored
                // r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LoveColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LoveColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LoveColor.Color.B;
                // Stepping after the row is filled and then taking the remainder by 512 wraps 511
                // around to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
