/*
 * Exposes the gradient speed kept in NavigationViewModel.Instance.mixButtom.gradient, and writes
 * it as one row into the send buffer of the selected connection. Loading the page runs PageCmd
 * with a command name. OPEN starts the page thread once, sets mre and selects the GRADIENT mode,
 * while CLOSE resets mre. Unlike the colour pages, there is no colour or custom-RGB flag, and byte
 * 2 of the row comes from mixButtom.mode rather than a fixed value.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.LT67
{
    public class MB_GradientViewModel : Helpers.ViewModelBase
    {
        #region static
        private static MB_GradientViewModel instance;
        /// <summary>
        /// Built lazily on first read. The setter replaces the shared view model, and assigning
        /// null makes the next read build a new one.
        /// </summary>
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_GradientViewModel();

                return instance;
            }
            set
            {
                instance = value;
            }
        }
        
        #endregion

        #region 绑定属性
        /// <summary>
        /// Reads and writes speed1 of the shared gradient settings. Values are narrowed to UInt16,
        /// so 65536 is stored as 0. newTaskID is incremented only on an actual change.
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.gradient.speed1;
            }
            set
            {
                if(NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (UInt16)value;
                    newTaskID ++;
                }
            }
        }
        #endregion


        #region 绑定命令
        public override void LoadedCmd_Execute(object parameter)
        {
            // Routes the string from HiddenStrings.Get through PageCmd, so page load and later
            // commands share the same OPEN/CLOSE handling.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an MB_GradientPageCmd member, matched
            // case-insensitively. Otherwise the cast or Enum.Parse throws.
            MB_GradientPageCmd tParam = (MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true);

            switch (tParam)
            {
                case MB_GradientPageCmd.OPEN:
                    {
                        // The page thread is created once, when tPage is null. MB_Mode is set
                        // before newTaskID moves, and IsEnabled is set last.
                        if (tPage == null)//初始化线程
                            PageThreadInit(30);

                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
                        newTaskID ++;
                        IsEnabled = true;
                    }
                    break;
                case MB_GradientPageCmd.CLOSE:
                    {
                        // The thread is kept and only mre is reset, so a later OPEN resumes
                        // without creating another thread.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }
        #endregion

        #region 线程
        public override void PageThread_Proc()
        {
            // Does nothing when conn_index is -1. Otherwise it fills bytes 0, 1, 2, 4 and 5 of the
            // row at writeAddr.
            if(NavigationViewModel.Instance.conn_index != -1)
            {
                //报文计算
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08; //键盘操作
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05; //数值命令设置
                // Byte 2 is taken from mixButtom.mode at the moment the row is built, so it
                // follows whatever mode the shared settings hold then.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode; //主命令设置
                                                                                                                                                         //保留
                                                                                                                                                         //有效数据
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)GradientSpeed; //速度，低字节
                // Speed goes low byte first: 1000 (0x03E8) gives byte 4 = 0xE8 and byte 5 = 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8); //速度，高字节

                // The write position advances after the row is complete and wraps at 512, so 511
                // is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }


        }
        #endregion
    }
}
