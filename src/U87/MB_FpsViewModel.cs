/*
 * Backs the U87 FPS lighting page by reading and writing the fps block of the shared
 * NavigationViewModel.Instance.mixButtom, so the settings live there rather than in this view
 * model. Opening through PageCmd creates the page thread once, records FPS as the active mode and
 * enables colour edits; closing resets mre and disables them again. While a connection index is
 * set, PageThread_Proc copies speed, custom-colour flag and RGB into the next row of the connected
 * device's send buffer. Every open and every setting change increments newTaskID.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// U87开枪模式视图模型
    /// </summary>
    public class MB_FpsViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created lazily on the first read of Instance; the public setter can replace it, and
        /// assigning null makes the next read build a fresh one.
        /// </summary>
        private static MB_FpsViewModel instance;
        /// <summary>
        /// 静态实例
        /// </summary>
        public static MB_FpsViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_FpsViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }
        /// <summary>
        /// 开枪速度
        /// </summary>
        public int FpsSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.fps.speed1; }
            set
            {
                // speed1 is a ushort, so the cast truncates: 70000 is stored as 4464 and -1 as
                // 65535. newTaskID moves only when the incoming int differs from the stored value.
                if (NavigationViewModel.Instance.mixButtom.fps.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.fps.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// 开枪颜色
        /// </summary>
        public SolidColorBrush FpsColor
        {
            // A new brush is built from the stored bytes on every read, and Color.FromRgb fixes
            // alpha at 255.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.fps.r, NavigationViewModel.Instance.mixButtom.fps.g, NavigationViewModel.Instance.mixButtom.fps.b)); }
            set
            {
                // While the page is closed, writes from a colour picker are dropped and
                // mixButtom.fps keeps its colour.
                if (IsEnabled == false) return;
                // The colour is stored, and newTaskID bumped, only when at least one channel
                // differs; the incoming alpha is never kept.
                if (NavigationViewModel.Instance.mixButtom.fps.r != value.Color.R || NavigationViewModel.Instance.mixButtom.fps.g != value.Color.G || NavigationViewModel.Instance.mixButtom.fps.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.fps.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.fps.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.fps.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Copied raw into byte 8 of each packet; unlike speed and colour, every assignment bumps
        /// newTaskID, even with an unchanged value, and ignores IsEnabled.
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
        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load goes through PageCmd with a fixed string from HiddenStrings.Get, so the
            // switch in PageCmd_Execute handles it; that string must parse as an MB_FpsPageCmd
            // name.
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
            // Parsing ignores case. A non-string parameter fails the cast, an unknown or null name
            // makes Enum.Parse throw, and any parsed value other than OPEN or CLOSE does nothing.
            MB_FpsPageCmd pageCmd = (MB_FpsPageCmd)Enum.Parse(typeof(MB_FpsPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                //模式打开
                case MB_FpsPageCmd.OPEN:
                    // The thread is created only while tPage is null; later opens reuse it and
                    // just call mre.Set again.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.FPS;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                //模式关闭
                case MB_FpsPageCmd.CLOSE:
                    // Close leaves tPage and the stored fps settings in place, so the next OPEN
                    // resumes with them.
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
            // A conn_index of -1 means no fastConnList entry is selected, so no row is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // One row of the 2-D data array, indexed by writeAddr, is filled per call: bytes 0
                // and 1 are fixed, byte 2 is this page's constant 22, and bytes 3, 6 and 7 are not
                // written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 22;



                // The speed goes out little-endian: for 300, byte 4 is 300 & 0xFF = 44 and byte 5
                // is 300 >> 8 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)FpsSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(FpsSpeed >> 8);


                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;//是否为自定义颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = FpsColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = FpsColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = FpsColor.Color.B;


                // writeAddr advances only after the row is complete and wraps at 512, so row 511
                // is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
