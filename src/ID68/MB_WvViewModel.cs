/*
 * Keeps the wave-effect settings (speed, color and a custom-RGB flag) in the shared
 * NavigationViewModel.Instance.mixButtom.wv fields and turns them into one output row for the
 * connected device. The properties read and write those shared fields directly, and each accepted
 * change increments newTaskID. OPEN starts the page thread once, signals mre, selects the WV mode
 * and enables the page, while CLOSE resets mre and disables it. PageThread_Proc writes the current
 * settings into the connection's send buffer at writeAddr and moves that index around a 512-row
 * ring.
 */
using RenraDex.Helpers;
using RenraDex.Keyboard.ID68;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    //混合键盘波纹页面
    public class MB_WvViewModel : ViewModelBase
    {
        #region 单例
        /// <summary>
        /// Created on the first read of Instance; the public setter can swap in another object,
        /// which later reads then return.
        /// </summary>
        private static MB_WvViewModel instance = null;
        public MB_WvViewModel() { }        //构造函数
        public static MB_WvViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_WvViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        #endregion

        #region 速度
        /// <summary>
        /// The getter widens the stored ushort; the setter casts back, so only the low 16 bits are
        /// kept (65537 stores 1). Setting the value already stored leaves newTaskID untouched.
        /// </summary>
        public int WvSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wv.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wv.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wv.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #endregion

        #region 颜色
        /// <summary>
        /// Each get builds a new brush from the stored bytes, so the brush holds no state of its
        /// own. The setter is ignored while IsEnabled is false, and it writes and increments
        /// newTaskID only when at least one of R, G or B differs.
        /// </summary>
        public SolidColorBrush WvColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wv.r,
                                                          NavigationViewModel.Instance.mixButtom.wv.g,
                                                          NavigationViewModel.Instance.mixButtom.wv.b));
            }
            set
            {
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.wv.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.wv.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.wv.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.wv.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wv.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wv.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        #endregion

        #region 自定义RGB
        /// <summary>
        /// Unlike the speed and color setters, this one increments newTaskID even when the value is
        /// unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wv.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.wv.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion

        #region 页面事件与方法
        /// <summary>
        /// 载入页面时执行一次
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends CLOSE through PageCmd, so a freshly loaded page starts with mre reset and
            // IsEnabled false until an OPEN arrives.
            PageCmd.Execute(ApplicationString.CLOSE);
        }

        /// <summary>
        /// 检测页面命令参数的完整性合法性
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 按钮事件
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MB_WvPageCmd member, matched ignoring case;
            // a non-string fails the cast and an unknown name makes Enum.Parse throw.
            switch ((MB_WvPageCmd)Enum.Parse(typeof(MB_WvPageCmd), (string)parameter, true))
            {
                case MB_WvPageCmd.OPEN:
                    {
                        if (tPage == null)
                        {
                            // The page thread is created only on the first OPEN; later OPENs reuse
                            // it, because CLOSE never clears tPage.
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WV;
                        newTaskID++;
                        // IsEnabled is set last, and WvColor ignores writes until it is true.
                        IsEnabled = true;
                    }
                    break;
                case MB_WvPageCmd.CLOSE:
                    {
                        // mre is reset but the thread is kept, so the next OPEN only needs to set
                        // it again.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// 页面配置线程
        /// </summary>
        public override void PageThread_Proc()
        {
            // Nothing is written while conn_index is -1. Otherwise one row is filled at writeAddr:
            // bytes 0 to 2 are fixed values, bytes 4 and 5 hold the speed low byte first, byte 8
            // the custom-RGB flag and bytes 9 to 11 the color.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 16;
                // Example: a speed of 300 (0x012C) writes 44 to byte 4 and 1 to byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WvSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WvSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WvColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WvColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WvColor.Color.B;
                // The index advances only after the row is filled, and wrapping at 512 makes row
                // 511 be followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
