/*
 * Backs the blink lighting page. BlinkSpeed, BlinkColor and IsCustomRGB are views onto
 * NavigationViewModel.Instance.mixCircle.blink. PageThread_Proc copies those values into the
 * current row of the connected device's sendBuf. OPEN, sent on load, starts the page thread the
 * first time, sets mre, selects MC_MODE_CMD.BLINK and bumps newTaskID. CLOSE resets mre and
 * disables the page. Property changes also bump newTaskID.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.Pro17
{
    public class MC_BlinkViewModel : Helpers.ViewModelBase
    {
        private static MC_BlinkViewModel instance = null;
        /// <summary>
        /// The first get creates the instance. A later set replaces it, and null causes a rebuild
        /// on the next get.
        /// </summary>
        public static MC_BlinkViewModel Instance //单列
        {
            get
            {
                if (instance == null) { instance = new MC_BlinkViewModel(); }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        #region 构造函数
        public MC_BlinkViewModel()
        {

        }
        #endregion 构造函数

        //-----------------------------------------------------------------------
        #region 页面属性
        public int BlinkSpeed
        {
            // Stored as a ushort, so the cast wraps: 65536 becomes 0. newTaskID moves only on a
            // real change.
            get { return NavigationViewModel.Instance.mixCircle.blink.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush BlinkColor
        {
            // A new opaque brush is built from r, g and b on every get. Alpha is not stored.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b)); }
            set
            {
                // Only the three colour channels are compared, so alpha-only changes are ignored.
                // A null value throws before anything is stored.
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R || NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G || NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB; }
            set
            {
                // This setter bumps newTaskID on every set, even when the byte is unchanged.
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion 页面属性

        //-----------------------------------------------------------------------------
        #region 事件响应
        #region Load卸载
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        #endregion Load卸载

        #region 页命令
        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing is case-insensitive. An unknown name throws ArgumentException, and a
            // parameter that is not a string throws InvalidCastException.
            MC_BlinkPageCmd pageCmd = (MC_BlinkPageCmd)Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true);

            switch (pageCmd)
            {
                case MC_BlinkPageCmd.OPEN:
                    //启动线程
                    if (tPage == null) PageThreadInit(30);
                    // tPage stays non-null after the first OPEN, so later OPENs only set mre
                    // again. CLOSE resets it.
                    mre.Set();

                    // Set on every OPEN, so the shared mode follows whichever mixCircle page
                    // opened last.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;

                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MC_BlinkPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        //线程方法
        public override void PageThread_Proc()
        {
            // No connection (-1) means no row is written and writeAddr keeps its position.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                // Column 3 is 0x08 on this page. Columns 0 and 1 match the other pages.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x08;
                // Speed goes out little-endian: 258 (0x0102) puts 0x02 in column 4 and 0x01 in
                // column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);

                // The flag sits in column 8 and R, G, B follow in columns 9 to 11. Each colour
                // byte reads BlinkColor again, which builds a new brush each time.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;

                // writeAddr counts rows modulo 512, so 511 + 1 wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion 页命令

        #endregion 事件响应
    }
}
