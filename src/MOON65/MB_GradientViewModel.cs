/*
 * Exposes the speed of one MOON65 lighting page as a bindable property and turns it into HID
 * packets. The speed is not kept here but read and written through
 * NavigationViewModel.Instance.mixButtom.gradient. OPEN creates the page thread once, releases it
 * and selects MB_MODE_CMD.GRADIENT; CLOSE holds the thread. Each run of PageThread_Proc writes one
 * row into the active connection's send ring buffer and advances its write index.
 */
using Helpers;
using System;
using System.Windows;
using System.Windows.Input;

// MOON65模式-渐变
namespace RenraDex.Keyboard.MOON65
{
    public class MB_GradientViewModel : Helpers.ViewModelBase
    {
        #region 单例模式
        /// <summary>
        /// Single instance, created lazily by the Instance getter.
        /// </summary>
        private static MB_GradientViewModel _instance;
        /// <summary>
        /// First read builds the instance; setting it to null makes the next read create a new one.
        /// </summary>
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_GradientViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        #endregion

        // UI控件绑定属性

        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.gradient.speed1;
            }
            set
            {
                // Only a real change is stored and bumps newTaskID.
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    // The cast keeps the low 16 bits, so 65537 becomes 1.
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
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
            // Never disabled, so OPEN and CLOSE may be issued repeatedly.
            return true;
        }

        /// <summary>
        /// 行为参数:PageCmd_Execute
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive; a non-string parameter, null, or a name outside
            // mb_gradient_page_cmd throws.
            mb_gradient_page_cmd key = (mb_gradient_page_cmd)Enum.Parse(typeof(mb_gradient_page_cmd), (string)(parameter), true);
            switch (key)
            {
                // 打开子页面
                case mb_gradient_page_cmd.OPEN:
                    {
                        // 初始化专属渲染线程
                        if (tPage == null)
                        {
                            // Only the first OPEN creates tPage; later ones reuse it.
                            PageThreadInit(30);
                        }

                        // 唤起渲染线程，开始生成发包数据
                        mre.Set();

                        // 指定MOON65固件工作模式
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;

                        // 唤起发包任务
                        newTaskID++;
                        // Nothing in this class reads IsEnabled, since this page has no colour
                        // setter to guard.
                        IsEnabled = true;
                        break;
                    }
                // 关闭子页面
                case mb_gradient_page_cmd.CLOSE:
                    {
                        // 停止渲染线程
                        // 渲染线程和发包线程都将终止
                        mre.Reset();
                        // Speed still writes through to mixButtom after CLOSE.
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
            // With conn_index at -1 no row is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // 数据包头
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                // Unlike the other mode pages, byte 2 is not a fixed value but is copied from the
                // shared mixButtom.mode; byte 3 and bytes 6 to 11 are left unwritten.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x5;

                // 数据包
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (NavigationViewModel.Instance.mixButtom.mode);
                // Speed is split low byte first: 1000 gives byte 4 = 232 and byte 5 = 3.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(GradientSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(GradientSpeed >> 8);

                // 推进到下一个写就绪的空间
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Keeps the row index in 0..511, wrapping 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
