/*
 * Serves the U87 helix page: speed, colour and custom-colour flag are stored in mixButtom.helix on
 * the shared NavigationViewModel, not in fields here. OPEN through PageCmd creates the page thread
 * on first use, selects HELIX as the mode, bumps newTaskID and enables colour edits; CLOSE resets
 * mre and disables them. When a connection is selected, PageThread_Proc encodes the current
 * settings into the next row of that device's send buffer and advances the write position. Any
 * accepted setting change also bumps newTaskID.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// U87光环模式视图模型
    /// </summary>
    public class MB_HelixViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Lazily created singleton; the setter allows swapping it, and a null value is rebuilt on
        /// the next read.
        /// </summary>
        private static MB_HelixViewModel instance;
        /// <summary>
        /// 静态实例
        /// </summary>
        public static MB_HelixViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_HelixViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }
        /// <summary>
        /// 光环速度
        /// </summary>
        public int HelixSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.helix.speed1; }
            set
            {
                // The int is narrowed to ushort on store (for example -1 becomes 65535). newTaskID
                // is bumped only when the value differs.
                if (NavigationViewModel.Instance.mixButtom.helix.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.helix.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// 光环颜色
        /// </summary>
        public SolidColorBrush HelixColor
        {
            // Every read allocates a new opaque brush from helix.r, g and b, with alpha always
            // 255.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.helix.r, NavigationViewModel.Instance.mixButtom.helix.g, NavigationViewModel.Instance.mixButtom.helix.b)); }
            set
            {
                // Colour writes are ignored until OPEN has set IsEnabled, which keeps a closed
                // page's picker from changing the stored helix colour.
                if (IsEnabled == false) return;
                // Only a difference in R, G or B triggers a store and a newTaskID bump; alpha is
                // discarded.
                if (NavigationViewModel.Instance.mixButtom.helix.r != value.Color.R || NavigationViewModel.Instance.mixButtom.helix.g != value.Color.G || NavigationViewModel.Instance.mixButtom.helix.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.helix.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.helix.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.helix.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Stored without a change check, so each assignment bumps newTaskID; it is sent as byte 8.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.helix.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.helix.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading dispatches a fixed HiddenStrings.Get value through PageCmd; it has to parse
            // as an MB_HelixPageCmd name.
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
            // Names match regardless of case. Unknown names, a null parameter and non-string
            // parameters all throw, and parsed values other than OPEN and CLOSE are ignored.
            MB_HelixPageCmd pageCmd = (MB_HelixPageCmd)Enum.Parse(typeof(MB_HelixPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                //模式打开
                case MB_HelixPageCmd.OPEN:
                    // The thread is set up once; repeated opens only call mre.Set.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.HELIX;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                //模式关闭
                case MB_HelixPageCmd.CLOSE:
                    // The thread and the helix settings are kept for the next OPEN.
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
            // The packet is skipped when conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 carries this page's constant 23; bytes 3, 6 and 7 of the row are left as
                // they were.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 23;



                // Little-endian speed: 500 writes 244 to byte 4 and 1 to byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)HelixSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(HelixSpeed >> 8);


                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;//是否为自定义颜色
                // Each channel is taken from a freshly built brush over the stored helix colour,
                // so the RGB bytes are sent whatever byte 8 holds.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = HelixColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = HelixColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = HelixColor.Color.B;


                // The row index advances once per call and wraps at 512 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
