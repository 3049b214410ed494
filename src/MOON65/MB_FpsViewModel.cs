/*
 * Exposes the settings of one MOON65 lighting page as bindable properties and turns them into HID
 * packets. Speed, colour and the custom-RGB flag are not stored in this class but read and written
 * straight through to NavigationViewModel.Instance.mixButtom.fps, so every other user of that
 * object sees the same values. The page command OPEN creates the page thread once, releases it,
 * selects MB_MODE_CMD.FPS and sets IsEnabled; CLOSE holds the thread and clears IsEnabled. Each
 * run of PageThread_Proc copies the current settings into the next row of the active connection's
 * send ring buffer.
 */
using Helpers;
using System;
using System.Windows;
using System.Windows.Input;

// MOON65模式-MFPS配置
namespace RenraDex.Keyboard.MOON65
{
    public class MB_FpsViewModel : Helpers.ViewModelBase
    {
        #region 单例模式
        /// <summary>
        /// Backing field for the lazily created single instance; it stays null until Instance is
        /// first read.
        /// </summary>
        private static MB_FpsViewModel _instance;
        /// <summary>
        /// The getter builds the instance on first use; assigning null through the setter makes the
        /// next read build a fresh one.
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
            set { _instance = value; }
        }

        #endregion

        // UI控件绑定属性

        public int FpsSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.fps.speed1;
            }
            set
            {
                // Writes and bumps newTaskID only when the value really changes, so binding the
                // same speed again leaves the counter untouched.
                if (NavigationViewModel.Instance.mixButtom.fps.speed1 != value)
                {
                    // The cast keeps only the low 16 bits, so 70000 would be stored as 4464 and -1
                    // as 65535.
                    NavigationViewModel.Instance.mixButtom.fps.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /*
        颜色支持自定义
         */

        public System.Windows.Media.SolidColorBrush FpsColor
        {
            get
            {
                // Builds a new brush on every read, always with alpha 255, from the stored r, g
                // and b bytes; PageThread_Proc reads its colour bytes through this getter.
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, NavigationViewModel.Instance.mixButtom.fps.r, NavigationViewModel.Instance.mixButtom.fps.g, NavigationViewModel.Instance.mixButtom.fps.b));
            }
            set
            {
                // Colour edits are dropped while IsEnabled is false, so the stored colour changes
                // only between OPEN and CLOSE; the incoming brush's alpha is never stored.
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.fps.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.fps.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.fps.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.fps.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.fps.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.fps.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.fps.isCustomRGB;
            }
            set
            {
                // Unlike speed and colour, this bumps newTaskID even when the same value is
                // written again.
                NavigationViewModel.Instance.mixButtom.fps.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Feeds the string returned by HiddenStrings.Get(16800) to PageCmd, so loading the
            // view runs PageCmd_Execute with that text as the command name.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }

        /// <summary>
        /// 行为参数:PageCmd_CanExecute
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            // The command is never disabled, so OPEN and CLOSE can be issued repeatedly and in any
            // order.
            return true;
        }

        /// <summary>
        /// 行为参数:PageCmd_Execute
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case; a parameter that is not a string throws InvalidCastException,
            // and null or a name outside mb_fps_page_cmd makes Enum.Parse throw.
            mb_fps_page_cmd key = (mb_fps_page_cmd)Enum.Parse(typeof(mb_fps_page_cmd), (string)(parameter), true);
            switch (key)
            {
                // 打开子页面
                case mb_fps_page_cmd.OPEN:
                    {
                        // 初始化专属渲染线程
                        if (tPage == null)
                        {
                            // Only the first OPEN creates tPage; later OPENs reuse that same
                            // thread and just release it again.
                            PageThreadInit(30);
                        }

                        // 唤起渲染线程，开始生成发包数据
                        mre.Set();

                        // 指定MOON65固件工作模式
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.FPS;

                        // 唤起发包任务
                        newTaskID++;
                        // Set after the mode and counter, so the colour setter starts accepting
                        // edits only once the rest of OPEN has run.
                        IsEnabled = true;
                        break;
                    }
                // 关闭子页面
                case mb_fps_page_cmd.CLOSE:
                    {
                        // 停止渲染线程
                        // 渲染线程和发包线程都将终止
                        mre.Reset();
                        // After this, FpsColor ignores edits until the next OPEN, while speed and
                        // the custom-RGB flag still write through.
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
            // conn_index of -1 means no active connection: nothing is written and writeAddr stays
            // where it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // 数据包头
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                // Bytes 0, 1 and 2 form the row header, with byte 2 fixed at 22 for this page;
                // bytes 3, 6 and 7 are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 22;

                // 数据包
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(FpsSpeed);
                // Speed goes out low byte first: 300 gives byte 4 = 44 and byte 5 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(FpsSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (FpsColor.Color.R);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (FpsColor.Color.G);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (FpsColor.Color.B);

                // 推进到下一个写就绪的空间
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Wraps the row index at 512, so after row 511 the next packet goes to row 0 and
                // overwrites it.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
