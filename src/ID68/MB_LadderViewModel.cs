/*
 * Keeps ladder speed, color, isCustomRGB and scan direction in
 * NavigationViewModel.Instance.mixButtom.ladder and copies them into the active connection's send
 * buffer. It is the only view model here that also writes slot 3, using Dir. Bound properties read
 * and write the shared struct directly, and each accepted edit increments newTaskID. OPEN creates
 * the page thread once, sets mre, selects MB_Mode LADDER and enables color editing. CLOSE resets
 * mre and disables it. Each PageThread_Proc call fills one buffer row and advances the shared
 * write index.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    public class MB_LadderViewModel : Helpers.ViewModelBase
    {
        #region 单例模式
        private static MB_LadderViewModel _instance = null;

        /// <summary>
        /// Returns the one lazily made instance. Assigning replaces it, and after assigning null
        /// the next read constructs a new one.
        /// </summary>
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
        #endregion

        #region 绑定属性

        #region 速度
        /// <summary>
        /// The backing ushort bounds reads to 0 to 65535. The setter compares the raw int and then
        /// truncates, so 131072 is stored as 0. newTaskID increments only on a differing value.
        /// </summary>
        public int LadderSpeed
        {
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
        #endregion
        #region LADDER颜色
        /// <summary>
        /// The getter builds a fresh opaque brush from r, g and b on every call. The setter stores
        /// R, G and B only while IsEnabled is true and some channel has changed, and alpha is not
        /// kept.
        /// </summary>
        public SolidColorBrush LadderColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.ladder.r, NavigationViewModel.Instance.mixButtom.ladder.g, NavigationViewModel.Instance.mixButtom.ladder.b));
            }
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
        #endregion
        #region RGB单色与自定义
        /// <summary>
        /// There is no equality check, so every write, even of the current byte, increments
        /// newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion
        #region 扫描方向
        /// <summary>
        /// Like IsCustomRGB, every write increments newTaskID. The byte is sent as it is in slot 3
        /// of each row, and no range check is made on it.
        /// </summary>
        public byte Dir
        {
            get { return NavigationViewModel.Instance.mixButtom.ladder.dir; }
            set
            {
                NavigationViewModel.Instance.mixButtom.ladder.dir = value;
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
            // Loading the page runs the same OPEN branch as the command.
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
            // Case-insensitive parse, so "close" selects CLOSE. An unknown name throws
            // ArgumentException.
            MB_LadderPageCmd p = (MB_LadderPageCmd)Enum.Parse(typeof(MB_LadderPageCmd), (string)parameter, true);

            switch (p)
            {
                case MB_LadderPageCmd.OPEN:
                    // PageThreadInit runs once, while tPage is null. A repeat OPEN only sets mre
                    // again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // MB_Mode and newTaskID change before IsEnabled turns true, so color edits are
                    // accepted only after LADDER is selected.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.LADDER;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MB_LadderPageCmd.CLOSE:
                    // The thread object stays, and only mre and IsEnabled are cleared.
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
            // Rows are written only when a connection is selected (conn_index is not -1).
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row writeAddr gets 8 and 5 in slots 0 and 1, this page's 11 in slot 2, Dir in
                // slot 3, speed in slots 4 and 5, IsCustomRGB in slot 8 and the color in slots 9
                // to 11. Slots 6 and 7 are not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // Speed is split low byte first: LadderSpeed 258 (0x0102) puts 2 in slot 4 and 1
                // in slot 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LadderSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LadderSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each channel read creates a new brush from the same stored bytes, so all three
                // come from one color.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LadderColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LadderColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LadderColor.Color.B;
                // writeAddr advances after the row is complete and wraps modulo 512, so 511 is
                // followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
