/*
 * Handles the U87 love page, mapping its speed, colour and custom-colour flag onto mixButtom.love
 * in the shared NavigationViewModel. OPEN via PageCmd makes the page thread on first use, switches
 * MB_Mode to LOVE, bumps newTaskID and allows colour edits; CLOSE resets mre and blocks them. When
 * a connection index is set, PageThread_Proc packs the stored settings into the next row of the
 * device's send buffer and steps the row index. Settings that actually change also bump newTaskID.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// U87心动模式视图模型
    /// </summary>
    public class MB_LoveViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Single shared instance, built on first read; the setter may replace it, and null leads
        /// to a rebuild on the next access.
        /// </summary>
        private static MB_LoveViewModel instance;
        /// <summary>
        /// 静态实例
        /// </summary>
        public static MB_LoveViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_LoveViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }
        /// <summary>
        /// 爱心速度
        /// </summary>
        public int LoveSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.love.speed1; }
            set
            {
                // The stored field is a ushort, so out-of-range ints wrap (65536 becomes 0). Only
                // differing values bump newTaskID.
                if (NavigationViewModel.Instance.mixButtom.love.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.love.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// 爱心颜色
        /// </summary>
        public SolidColorBrush LoveColor
        {
            // A new brush with alpha 255 is produced on every read from love.r, g and b.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.love.r, NavigationViewModel.Instance.mixButtom.love.g, NavigationViewModel.Instance.mixButtom.love.b)); }
            set
            {
                // Colour changes are dropped until OPEN has enabled the page.
                if (IsEnabled == false) return;
                // A store and a newTaskID bump happen only when a channel differs; the alpha of
                // the incoming brush is ignored.
                if (NavigationViewModel.Instance.mixButtom.love.r != value.Color.R || NavigationViewModel.Instance.mixButtom.love.g != value.Color.G || NavigationViewModel.Instance.mixButtom.love.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.love.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.love.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.love.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// No equality check here, so each assignment increments newTaskID; it is packed into byte
        /// 8.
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
        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load dispatches a fixed HiddenStrings.Get string through PageCmd; it must parse
            // as an MB_LovePageCmd name.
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
            // Matching ignores case. Invalid or null names throw, a non-string parameter fails the
            // cast, and other enum members do nothing.
            MB_LovePageCmd pageCmd = (MB_LovePageCmd)Enum.Parse(typeof(MB_LovePageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                //模式打开
                case MB_LovePageCmd.OPEN:
                    // The thread is created only while tPage is null; reopening only signals mre.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.LOVE;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                //模式关闭
                case MB_LovePageCmd.CLOSE:
                    // The love settings and the thread object are retained across a close.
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
            // Skipped entirely when no connection is selected (conn_index -1).
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 holds this page's constant 20; bytes 3, 6 and 7 of the row are not
                // written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 20;



                // The speed is written low byte first: 600 yields 88 in byte 4 and 2 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LoveSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LoveSpeed >> 8);


                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;//是否为自定义颜色
                // Each channel is read from a freshly built brush over the stored love colour,
                // whatever byte 8 says.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LoveColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LoveColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LoveColor.Color.B;


                // writeAddr steps once per call and wraps at 512, so after row 511 writing
                // continues at row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
