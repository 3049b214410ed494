/*
 * Backs the breathing-effect lighting page. Its speed, colour and colour-mode properties read and
 * write the breath fields of NavigationViewModel.Instance.mixCircle directly, so the page holds no
 * copy and the values remain after the page is closed. OPEN starts the page thread once, wakes it
 * through mre, sets MC_Mode to BREATH and bumps newTaskID. CLOSE only resets mre. Each
 * PageThread_Proc call fills one row of the selected keyboard's send buffer with the header, mode,
 * speed, colour flag and RGB, then advances the write index within 512 slots.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Pro96
{
    /// <summary>
    /// 键盘-MC_呼吸 页面的 ViewModel
    /// </summary>
    public class MC_BreathViewModel : ViewModelBase
    {
        #region 单例
        private static MC_BreathViewModel instance;
        /// <summary>
        /// Creates the instance on first read. The setter can replace it, and assigning null makes
        /// the next read build a new one.
        /// </summary>
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_BreathViewModel();
                }
                return instance;

            }

            set
            {
                instance = value;
            }
        }
        #endregion
        #region 属性

        //呼吸速度
        public int BreathSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.breath.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    // The cast keeps only the low 16 bits, so 65536 is stored as 0, 70000 as 4464
                    // and -1 as 65535.
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (ushort)value;

                    // Reached only when the stored speed differs, so setting the same value again
                    // does not bump newTaskID.
                    newTaskID++;
                }
            }
        }

        //呼吸颜色
        public System.Windows.Media.SolidColorBrush BreathColor
        {
            // Every read builds a new opaque brush from the stored r, g and b bytes, so editing a
            // returned brush does not change the stored colour.
            get => new System.Windows.Media.SolidColorBrush
                (
                System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r,
                NavigationViewModel.Instance.mixCircle.breath.g,
                NavigationViewModel.Instance.mixCircle.breath.b)
                );
            set
            {
                // Only the R, G and B of the incoming colour are compared and stored, and its
                // alpha is dropped.
                if (NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R
              || NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G
              || NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        //呼吸颜色控制
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.breath.isCustomRGB;
            // Unlike the speed and colour setters, this one bumps newTaskID on every assignment,
            // even when the value is unchanged.
            set
            {
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

        public override void LoadedCmd_Execute(object parameter)
        {
            //发送命令让这个页面进入工作状态
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an MC_BreathPageCmd member, matched without
            // regard to letter case. A non-string throws InvalidCastException, and null or an
            // unknown name makes Enum.Parse throw.
            MC_BreathPageCmd mp = (MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true);

            // OPEN calls PageThreadInit only while tPage is null, so later opens reuse the same
            // thread and just wake it. CLOSE leaves the thread and all mixCircle values in place.
            // Any other parsed value does nothing.
            switch (mp)
            {
                //进入页面
                case MC_BreathPageCmd.OPEN:
                    #region OPEN
                    {
                        //如果页面指令线程还未启动
                        if (tPage == null)
                        {
                            //启动页面指令线程，线程时间间隔30毫秒
                            PageThreadInit(30);
                        }
                        //将页面指令线程从等待中唤醒
                        mre.Set();
                        //将键盘的当前 MC 模式设置为全彩呼吸模式
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BREATH;

                        //触发一次设备全彩呼吸线程
                        newTaskID++;
                        //7、设置页面中的操作控件为可用状态
                        IsEnabled = true;
                        break;
                    }
                #endregion
                //离开页面
                case MC_BreathPageCmd.CLOSE:
                    #region CLOSE
                    {
                        //将页面指令线程等待
                        mre.Reset();

                        //设置页面中的操作控件为不可用状态
                        IsEnabled = false;
                        break;
                    }
                    #endregion
            }
        }

        /// <summary>
        /// 页面的 指令发送 方法
        /// 这个方法在 PageCmd_Execute 方法发送, 用于将要发送的指令加载到键盘指令缓冲区
        /// </summary>
        public override void PageThread_Proc()
        {
            //当前有选中键盘
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                //这三个是保底的指令头
                //指令
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                //subcmd 子命令
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;

                //MC_Mode 模式编号
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)3;

                //呼吸速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
                // Speed is sent low byte first: 300 (0x012C) gives 0x2C at byte 4 and 0x01 at byte
                // 5. Byte 3 is the constant 3 here, not MC_Mode, and this method leaves bytes 2, 6
                // and 7 of the row untouched.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);

                //呼吸颜色控制标记
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                //呼吸颜色RGB
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                // Each channel read calls the BreathColor getter again, which builds a fresh brush
                // from the bytes stored at that moment.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                // Byte 11 completes the row. writeAddr is then incremented and taken modulo 512,
                // so slot 511 is followed by slot 0 and the slots are reused in turn.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;

                //将此次的指令缓冲区积累加 1
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                //当指令缓冲区积累大于等于512则指令缓冲清空
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }


        }
    }
}
