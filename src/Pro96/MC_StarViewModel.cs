/*
 * Backs the star-effect lighting page, whose only setting is a speed kept in
 * NavigationViewModel.Instance.mixCircle.star.speed1. OPEN starts the page thread once, wakes it
 * through mre, sets MC_Mode to STAR and bumps newTaskID. CLOSE only resets mre. Each
 * PageThread_Proc call writes one send-buffer row for the selected keyboard, holding the header,
 * mode 6 and the speed, then advances the write index modulo 512.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Pro96
{   
    /// <summary>
    /// 键盘-MC_星空 页面的 ViewModel
    /// </summary>
    public class MC_StarViewModel : ViewModelBase
    {
        #region 单例
        private static MC_StarViewModel instance;
        /// <summary>
        /// Created on first read. The setter replaces the shared instance, and null makes the next
        /// read create another.
        /// </summary>
        public static MC_StarViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_StarViewModel();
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
        //星空速度
        public int StarSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.star.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.star.speed1 != value)
                {
                    // Stored as a ushort: 65535 fits, 65536 wraps to 0, and -2 becomes 65534.
                    NavigationViewModel.Instance.mixCircle.star.speed1 = (ushort)value;

                    // Skipped when the speed is unchanged, so repeated equal writes do not bump
                    // newTaskID.
                    newTaskID++;
                }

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
            // Expects a string naming an MC_StarPageCmd member, in any letter case. A non-string
            // fails the cast, and null or an unknown name makes Enum.Parse throw.
            MC_StarPageCmd mp = (MC_StarPageCmd)Enum.Parse(typeof(MC_StarPageCmd), (string)parameter, true);

            // OPEN builds the thread only when tPage is null and otherwise just wakes it. Values
            // other than OPEN and CLOSE fall through with no effect.
            switch (mp)
            {
                //进入页面
                case MC_StarPageCmd.OPEN:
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
                        //将键盘的当前 MC 模式设置为全彩星空
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STAR;
                        
                        //触发一次设备全彩星空线程
                        newTaskID++;
                        //7、设置页面中的操作控件为可用状态
                        IsEnabled = true;
                        break;
                    }
                #endregion
                //离开页面
                case MC_StarPageCmd.CLOSE:
                    #region CLOSE
                    {
                        //将页面指令线程等待
                        mre.Reset();

                        //设置页面中的操作控件为不可用状态
                        IsEnabled = false;
                        // CLOSE leaves MC_Mode and the stored speed as they are. The next OPEN
                        // sets MC_Mode again.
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
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)6;

                //星空速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                // Byte 3 is the constant 6 rather than MC_Mode. Speed is sent low byte first: 500
                // (0x01F4) gives 0xF4 at byte 4 and 0x01 at byte 5. Byte 2 and bytes 6 and later
                // are not written, and the write index then wraps from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);


                //将此次的指令缓冲区积累加 1
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                //当指令缓冲区积累大于等于512则指令缓冲清空
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }


        }
    }
}
