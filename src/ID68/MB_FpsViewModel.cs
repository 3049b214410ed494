/*
 * Stores the FPS lighting settings (speed, RGB color and the isCustomRGB byte) in
 * NavigationViewModel.Instance.mixButtom.fps and copies them into rows of the active connection's
 * send buffer. The bound properties read and write that shared struct directly, so this class
 * keeps no copy of its own. Accepted edits, and each OPEN, increment newTaskID. OPEN creates the
 * page thread once, sets mre, switches MB_Mode to FPS and enables color edits, while CLOSE resets
 * mre and disables them. PageThread_Proc fills one row per call and then advances the shared write
 * index.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    public class MB_FpsViewModel : Helpers.ViewModelBase
    {
        #region 单例模式
        private static MB_FpsViewModel _instance = null;

        /// <summary>
        /// Created lazily on the first read. The setter can replace the instance, and after it is
        /// set to null the next read builds a fresh one.
        /// </summary>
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
        #endregion

        #region 绑定属性

        #region 速度
        /// <summary>
        /// The getter reads a ushort, so it always returns 0 to 65535. The setter compares the int
        /// before casting and then truncates, so 70000 is stored as 4464 and -1 as 65535. newTaskID
        /// moves only when the value differs.
        /// </summary>
        public int FpsSpeed
        {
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
        #endregion
        #region FPS颜色
        /// <summary>
        /// Each read builds a new opaque brush from the stored r, g and b, so changing a returned
        /// brush leaves the stored color alone. Writes are ignored while IsEnabled is false (CLOSE
        /// sets that), and the brush's alpha is never stored.
        /// </summary>
        public SolidColorBrush FpsColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.fps.r, NavigationViewModel.Instance.mixButtom.fps.g, NavigationViewModel.Instance.mixButtom.fps.b));
            }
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
        #endregion
        #region RGB单色与自定义
        /// <summary>
        /// This setter has no change check, unlike speed and color, so writing the same byte still
        /// increments newTaskID. The byte goes into slot 8 of each row as it is.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.fps.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.fps.isCustomRGB = value;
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
            // A view load goes through PageCmd with "OPEN", so loading the page and an explicit
            // OPEN share one path.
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
            // Parsing ignores case, so "open" also matches OPEN. A string that names no member
            // throws ArgumentException, and a non-string parameter fails the cast.
            MB_FpsPageCmd p = (MB_FpsPageCmd)Enum.Parse(typeof(MB_FpsPageCmd), (string)parameter, true);

            switch (p)
            {
                case MB_FpsPageCmd.OPEN:
                    // The thread is made only while tPage is null, so a second OPEN reuses the
                    // existing one.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // MB_Mode and newTaskID are updated before IsEnabled turns on, so color writes
                    // are accepted only after the mode is switched.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.FPS;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MB_FpsPageCmd.CLOSE:
                    // CLOSE leaves tPage in place, so a later OPEN skips PageThreadInit and only
                    // sets mre again.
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
            // While conn_index is -1 no row is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row writeAddr of the connection's sendBuf.data gets 8 and 5 in slots 0 and 1,
                // this page's 22 in slot 2, speed in slots 4 and 5, IsCustomRGB in slot 8 and the
                // color in slots 9 to 11. Slots 3, 6 and 7 are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 22;
                // Speed is split low byte first: FpsSpeed 300 (0x012C) puts 44 in slot 4 and 1 in
                // slot 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)FpsSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(FpsSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each of the three color reads builds its own brush from the same stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = FpsColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = FpsColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = FpsColor.Color.B;
                // The index advances only after the row is filled, and it wraps at 512: 511
                // becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
