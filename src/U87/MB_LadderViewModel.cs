/*
 * Runs the U87 ladder page. Its speed, colour, custom-colour flag and direction are kept in
 * mixButtom.ladder on the shared NavigationViewModel. Opening via PageCmd creates the page thread
 * if needed, selects LADDER as the mode, increments newTaskID and enables colour edits; closing
 * resets mre and clears IsEnabled. With a connection selected, PageThread_Proc writes direction,
 * speed, flag and RGB into the current row of that device's send buffer, then moves the row index
 * on. Each accepted property change also increments newTaskID.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// U87阶梯模式视图模型
    /// </summary>
    public class MB_LadderViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created on first access through Instance; setting null makes the next read allocate a
        /// fresh instance.
        /// </summary>
        private static MB_LadderViewModel instance;
        /// <summary>
        /// 静态实例
        /// </summary>
        public static MB_LadderViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_LadderViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }
        /// <summary>
        /// 阶梯速度
        /// </summary>
        public int LadderSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.ladder.speed1; }
            set
            {
                // The speed is narrowed to ushort when stored, so 70000 becomes 4464. Equal values
                // do not bump newTaskID.
                if (NavigationViewModel.Instance.mixButtom.ladder.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ladder.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// 阶梯颜色
        /// </summary>
        public SolidColorBrush LadderColor
        {
            // Returns a new brush each time, built from the stored bytes with alpha 255.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.ladder.r, NavigationViewModel.Instance.mixButtom.ladder.g, NavigationViewModel.Instance.mixButtom.ladder.b)); }
            set
            {
                // When the page is closed, incoming colours are discarded.
                if (IsEnabled == false) return;
                // The colour is written back, and newTaskID bumped, only when at least one of R, G
                // or B changes; alpha is not stored.
                if (NavigationViewModel.Instance.mixButtom.ladder.r != value.Color.R || NavigationViewModel.Instance.mixButtom.ladder.g != value.Color.G || NavigationViewModel.Instance.mixButtom.ladder.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.ladder.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.ladder.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.ladder.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Every set, changed or not, bumps newTaskID; the byte is sent as byte 8.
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
        /// <summary>
        /// 升降方向
        /// </summary>
        public byte Dir
        {
            // Sent unchanged as byte 3; the setter stores any byte without a range check and
            // always bumps newTaskID.
            get { return NavigationViewModel.Instance.mixButtom.ladder.dir; }
            set
            {
                NavigationViewModel.Instance.mixButtom.ladder.dir = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Load is routed through PageCmd using a fixed HiddenStrings.Get result, which must
            // parse to an MB_LadderPageCmd name.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }
        /// <summary>
        /// 指令检查
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// 指令操作
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; null or unknown names throw in Enum.Parse, non-string
            // parameters fail the cast, and members other than OPEN and CLOSE fall through.
            MB_LadderPageCmd pageCmd = (MB_LadderPageCmd)Enum.Parse(typeof(MB_LadderPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                //模式打开
                case MB_LadderPageCmd.OPEN:
                    // The thread is created only while tPage is null, so later opens simply resume
                    // it through mre.Set.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.LADDER;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                //模式关闭
                case MB_LadderPageCmd.CLOSE:
                    // Closing keeps tPage and the ladder settings, so reopening continues with
                    // them.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        /// <summary>
        /// 页面动态效果处理
        /// </summary>
        public override void PageThread_Proc()
        {
            // Without a selected connection (-1), no bytes are queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is this page's constant 11. Only this page writes byte 3; bytes 6 and 7
                // stay untouched.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 11;


                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // Speed split little-endian: 258 gives byte 4 = 2 and byte 5 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LadderSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LadderSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;//是否为自定义颜色
                // Colour bytes come from new brushes over the stored ladder colour and are filled
                // even when the custom flag is 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LadderColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LadderColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LadderColor.Color.B;


                // The index advances and wraps at 512, so the row after 511 is 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
