/*
 * Exposes the settings of one MOON65 lighting page as bindable properties and packs them into HID
 * packets. Speed, colour and the custom-RGB flag are held in
 * NavigationViewModel.Instance.mixButtom.love, which this class reads and writes directly. OPEN
 * creates the page thread on first use, releases it, selects MB_MODE_CMD.LOVE and enables colour
 * edits; CLOSE holds the thread and disables them. Each PageThread_Proc run writes the current
 * settings into the next row of the active connection's send ring buffer, with byte 2 fixed at 20.
 */
using Helpers;
using System;
using System.Windows;
using System.Windows.Input;

// MOON65模式-爱心
namespace RenraDex.Keyboard.MOON65
{
    public class MB_LoveViewModel : Helpers.ViewModelBase
    {
        #region 单例模式
        /// <summary>
        /// Backing field for the lazily built single instance.
        /// </summary>
        private static MB_LoveViewModel _instance;
        /// <summary>
        /// Built on first read; setting null makes the next read build a new one.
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
            set { _instance = value; }
        }

        #endregion

        // UI控件绑定属性

        public int LoveSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.love.speed1;
            }
            set
            {
                // A real change is stored and bumps newTaskID; the same value again does neither.
                if (NavigationViewModel.Instance.mixButtom.love.speed1 != value)
                {
                    // The cast keeps the low 16 bits: 65540 becomes 4.
                    NavigationViewModel.Instance.mixButtom.love.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /*
        颜色支持自定义
         */

        public System.Windows.Media.SolidColorBrush LoveColor
        {
            get
            {
                // A fresh brush with alpha 255 is built from the stored r, g and b on every read,
                // including the three reads in PageThread_Proc.
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, NavigationViewModel.Instance.mixButtom.love.r, NavigationViewModel.Instance.mixButtom.love.g, NavigationViewModel.Instance.mixButtom.love.b));
            }
            set
            {
                // While the page is closed, colour edits are dropped; the brush's alpha is never
                // stored.
                if (IsEnabled)
                {
                    // Any one differing channel triggers storing all three and a single newTaskID
                    // bump.
                    if ((NavigationViewModel.Instance.mixButtom.love.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.love.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.love.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.love.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.love.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.love.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.love.isCustomRGB;
            }
            set
            {
                // Written and counted even when the value is unchanged.
                NavigationViewModel.Instance.mixButtom.love.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the view runs PageCmd with the string from HiddenStrings.Get(16800) as the
            // command name.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }

        /// <summary>
        /// 行为参数:PageCmd_CanExecute
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            // The command is always enabled, so OPEN and CLOSE can be repeated.
            return true;
        }

        /// <summary>
        /// 行为参数:PageCmd_Execute
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case; null, a non-string parameter, or a name outside
            // mb_love_page_cmd throws.
            mb_love_page_cmd key = (mb_love_page_cmd)Enum.Parse(typeof(mb_love_page_cmd), (string)(parameter), true);
            switch (key)
            {
                // 打开子页面
                case mb_love_page_cmd.OPEN:
                    {
                        // 初始化专属渲染线程
                        if (tPage == null)
                        {
                            // Only the first OPEN creates tPage; later OPENs reuse it.
                            PageThreadInit(30);
                        }

                        // 唤起渲染线程，开始生成发包数据
                        mre.Set();

                        // 指定MOON65固件工作模式
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.LOVE;

                        // 唤起发包任务
                        newTaskID++;
                        // LoveColor starts accepting edits from here.
                        IsEnabled = true;
                        break;
                    }
                // 关闭子页面
                case mb_love_page_cmd.CLOSE:
                    {
                        // 停止渲染线程
                        // 渲染线程和发包线程都将终止
                        mre.Reset();
                        // LoveColor ignores edits until the next OPEN; speed and IsCustomRGB still
                        // write through.
                        IsEnabled = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// Page线程方法
        /// </summary>
        public override void PageThread_Proc()
        {
            // conn_index of -1 means no connection: no row is written and writeAddr is not
            // advanced.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // 数据包头
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x5;
                // Byte 2 is 20 for this page; byte 3 and bytes 6 and 7 stay unwritten.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 20;

                // 数据包
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(LoveSpeed);
                // With speed 600, byte 4 gets 88 and byte 5 gets 2, low byte first.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(LoveSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Bytes 9, 10 and 11 each call the LoveColor getter, so each read builds its own
                // brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (LoveColor.Color.R);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (LoveColor.Color.G);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (LoveColor.Color.B);

                // 推进到下一个写就绪的空间
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Keeps writeAddr in 0..511; row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
