/*
 * Backs the steady-light page, which has a colour and a colour-mode flag but no speed. Both are
 * stored in NavigationViewModel.Instance.mixCircle.normally. OPEN starts the page thread once,
 * wakes it through mre, sets MC_Mode to NORMALLY and bumps newTaskID. CLOSE only resets mre. Each
 * PageThread_Proc call writes one row with the header, mode 7, the flag and the RGB bytes into the
 * selected keyboard's send buffer, then advances the write index modulo 512.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Pro96
{   
    /// <summary>
    /// 键盘-MC_常亮 页面的 ViewModel
    /// </summary>
    public class MC_NormallyViewModel : ViewModelBase
    {
        #region 单例
        private static MC_NormallyViewModel instance;
        /// <summary>
        /// Created on first read. The setter swaps the shared instance, and null makes the next
        /// read create another.
        /// </summary>
        public static MC_NormallyViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_NormallyViewModel();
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

        //常亮颜色
        public System.Windows.Media.SolidColorBrush NormallyColor
        {
            // A new fully opaque brush is built from the stored bytes on each read, so the stored
            // colour changes only through the setter.
            get => new System.Windows.Media.SolidColorBrush
                (
                System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r,
                NavigationViewModel.Instance.mixCircle.normally.g,
                NavigationViewModel.Instance.mixCircle.normally.b)
                );
            set
            {
                // The comparison covers R, G and B only. A colour that differs just in alpha is
                // ignored, and nothing is notified.
                if (NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R
              || NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G
              || NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;

                    newTaskID++;
                    // Raised only inside the change branch, after all three bytes are stored, so a
                    // listener that reads the getter on this notification sees all three new
                    // bytes.
                    OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20778));

                }
            }
        }
        //常亮颜色控制
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.normally.isCustomRGB;
            set
            {
                // There is no equality check and no change notification here. Each assignment,
                // even of the same flag, bumps newTaskID.
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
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
            // Expects a string naming an MC_NormallyPageCmd member, in any letter case. A
            // non-string parameter fails the cast, and null or an unknown name makes Enum.Parse
            // throw.
            MC_NormallyPageCmd mp = (MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true);

            // Only OPEN and CLOSE are handled. OPEN reuses the existing thread when tPage is set,
            // and CLOSE keeps both the thread and the stored colour.
            switch (mp)
            {
                //进入页面
                case MC_NormallyPageCmd.OPEN:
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
                        //将键盘的当前 MC 模式设置为全彩常亮模式
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;

                        //触发一次设备全彩常亮线程
                        newTaskID++;
                        //7、设置页面中的操作控件为可用状态
                        IsEnabled = true;
                        // newTaskID is bumped on every OPEN, not only when a setting has changed.
                        break;
                    }
                #endregion
                //离开页面
                case MC_NormallyPageCmd.CLOSE:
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
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)7;

                //常亮颜色控制标记
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                //常亮颜色RGB
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                // Byte 3 is the constant 7, and this method writes no speed, so bytes 2 and 4 to 7
                // of the row are left untouched. Byte 8 holds the flag as stored.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                // Each channel read rebuilds the brush from the current bytes. After byte 11 the
                // write index moves on and wraps from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;

                //将此次的指令缓冲区积累加 1
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                //当指令缓冲区积累大于等于512则指令缓冲清空
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }


        }
    }
}
