/*
 * Exposes the settings of one MOON65 lighting page as bindable properties and turns them into HID
 * packets. Speed, colour, the custom-RGB flag and a direction byte are read and written straight
 * through NavigationViewModel.Instance.mixButtom.ladder, so they are shared with every other user
 * of that object. OPEN builds the page thread once, releases it, selects MB_MODE_CMD.LADDER and
 * enables colour edits; CLOSE holds the thread and disables them. Each run of PageThread_Proc
 * writes the current settings into the next row of the active connection's send ring buffer, with
 * byte 2 fixed at 11 and the direction in byte 3.
 */
using Helpers;
using System;
using System.Windows;
using System.Windows.Input;

// MOON65模式-梯子
namespace RenraDex.Keyboard.MOON65
{
    public class MB_LadderViewModel : Helpers.ViewModelBase
    {
        #region 单例模式
        /// <summary>
        /// Lazily created single instance, null until first read.
        /// </summary>
        private static MB_LadderViewModel _instance;
        /// <summary>
        /// First read creates the instance; a null assignment makes the next read create a fresh
        /// one.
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
            set { _instance = value; }
        }

        #endregion

        // UI控件绑定属性

        public int LadderSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ladder.speed1;
            }
            set
            {
                // Stores and bumps newTaskID only on an actual change.
                if (NavigationViewModel.Instance.mixButtom.ladder.speed1 != value)
                {
                    // The cast keeps only the low 16 bits, so 70000 is stored as 4464.
                    NavigationViewModel.Instance.mixButtom.ladder.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /*
        颜色支持自定义
         */

        public System.Windows.Media.SolidColorBrush LadderColor
        {
            get
            {
                // Each read returns a new brush with alpha 255 from the stored r, g and b;
                // PageThread_Proc reads bytes 9 to 11 through this.
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, NavigationViewModel.Instance.mixButtom.ladder.r, NavigationViewModel.Instance.mixButtom.ladder.g, NavigationViewModel.Instance.mixButtom.ladder.b));
            }
            set
            {
                // Colour edits are discarded while the page is closed, and the brush's alpha is
                // never kept.
                if (IsEnabled)
                {
                    // A change in any single channel stores all three and bumps newTaskID once.
                    if ((NavigationViewModel.Instance.mixButtom.ladder.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.ladder.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.ladder.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.ladder.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.ladder.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.ladder.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB;
            }
            set
            {
                // Stored and counted on every write, even a repeated value.
                NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB = value;
                newTaskID++;
            }
        }
        /*
        向上方向或向下方向
         */

        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ladder.dir;
            }
            set
            {
                // Any byte is accepted and sent as-is in byte 3 of each row; this setter bumps
                // newTaskID even when unchanged.
                NavigationViewModel.Instance.mixButtom.ladder.dir = value;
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
            // Never disabled, so OPEN and CLOSE can repeat in any order.
            return true;
        }

        /// <summary>
        /// 行为参数:PageCmd_Execute
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive; null, a non-string parameter, or a name outside mb_ladder_page_cmd
            // throws.
            mb_ladder_page_cmd key = (mb_ladder_page_cmd)Enum.Parse(typeof(mb_ladder_page_cmd), (string)(parameter), true);
            switch (key)
            {
                // 打开子页面
                case mb_ladder_page_cmd.OPEN:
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
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.LADDER;

                        // 唤起发包任务
                        newTaskID++;
                        // Colour edits are accepted from this point on.
                        IsEnabled = true;
                        break;
                    }
                // 关闭子页面
                case mb_ladder_page_cmd.CLOSE:
                    {
                        // 停止渲染线程
                        // 渲染线程和发包线程都将终止
                        mre.Reset();
                        // LadderColor ignores edits until the next OPEN; speed, Dir and
                        // IsCustomRGB still write through.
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
            // With conn_index at -1 there is no target: no row is written and writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // 数据包头
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x5;
                // Byte 2 is 11 for this page; bytes 6 and 7 are not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 11;

                // 数据包
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Dir);
                // Speed goes out low byte first: 258 gives byte 4 = 2 and byte 5 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(LadderSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(LadderSpeed >> 8);
                // The custom-RGB flag is copied unchanged into byte 8.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (LadderColor.Color.R);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (LadderColor.Color.G);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (LadderColor.Color.B);

                // 推进到下一个写就绪的空间
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Wraps the row index at 512, so after row 511 writing resumes at row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
