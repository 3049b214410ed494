/*
 * Exposes the speed, colour and custom-RGB flag kept in
 * NavigationViewModel.Instance.mixButtom.love, and writes them as one row into the send buffer of
 * the selected connection. Loading the page runs PageCmd with a command name. OPEN creates the
 * page thread once, sets mre, selects the LOVE mode and enables colour edits, while CLOSE resets
 * mre and disables them. Setters change the shared settings and increment newTaskID, and the
 * thread procedure reads those settings back into the row.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT67
{
    public class MB_LoveViewModel : Helpers.ViewModelBase
    {
        #region static
        private static MB_LoveViewModel instance;
        /// <summary>
        /// Built lazily on first access. Assigning a new value replaces the shared instance, and
        /// assigning null means a new one is built on the next read.
        /// </summary>
        public static MB_LoveViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_LoveViewModel();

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
        /// Reads and writes speed1 of the shared love settings. The setter narrows to UInt16, so
        /// 66000 is stored as 464. It increments newTaskID only on a real change.
        /// </summary>
        public int LoveSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.love.speed1;
            }
            set
            {
                if(NavigationViewModel.Instance.mixButtom.love.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.love.speed1 = (UInt16)value;
                    newTaskID ++;
                }
            }
        }
        /// <summary>
        /// The getter returns a new brush built from stored channels on every call. The setter
        /// ignores colours while IsEnabled is false and skips the update when r, g and b all match.
        /// </summary>
        public SolidColorBrush LoveColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.love.r, NavigationViewModel.Instance.mixButtom.love.g, NavigationViewModel.Instance.mixButtom.love.b));
            }
            set
            {
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.love.r != value.Color.R || NavigationViewModel.Instance.mixButtom.love.g != value.Color.G || NavigationViewModel.Instance.mixButtom.love.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.love.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.love.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.love.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        /// <summary>
        /// Increments newTaskID even if the same flag value is written again.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.love.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.love.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion


        #region 绑定命令
        public override void LoadedCmd_Execute(object parameter)
        {
            // Uses the string from HiddenStrings.Get as the command name for PageCmd, so page load
            // follows the same command handling.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Requires a string naming an MB_LovePageCmd member, matched case-insensitively. A
            // wrong type or an unknown name throws.
            MB_LovePageCmd tParam = (MB_LovePageCmd)Enum.Parse(typeof(MB_LovePageCmd), (string)parameter, true);

            switch (tParam)
            {
                case MB_LovePageCmd.OPEN:
                    {
                        // The thread is created on the first OPEN only, because tPage stays set
                        // afterward. mre.Set releases it on each OPEN.
                        if (tPage == null)//初始化线程
                            PageThreadInit(30);

                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.LOVE;
                        newTaskID ++;
                        IsEnabled = true;
                    }
                    break;
                case MB_LovePageCmd.CLOSE:
                    {
                        mre.Reset();
                        // The thread is left in place and only mre is reset. Clearing IsEnabled
                        // stops LoveColor writes until the next OPEN.
                        IsEnabled = false;
                    }
                    break;
            }
        }
        #endregion

        #region 线程
        public override void PageThread_Proc()
        {
            // No row is written while conn_index is -1. Otherwise the row at writeAddr is filled.
            if(NavigationViewModel.Instance.conn_index != -1)
            {
                //报文计算
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08; //键盘操作
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05; //数值命令设置
                // Byte 2 is 0x14 on this page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x14; //主命令设置
                //保留
                //有效数据
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LoveSpeed; //速度，低字节
                // Speed bytes 4 and 5 are low then high: 772 (0x0304) gives byte 4 = 0x04 and byte
                // 5 = 0x03. Bytes 3, 6 and 7 are not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LoveSpeed >> 8); //速度，高字节

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                // Byte 8 carries the custom-RGB flag, and bytes 9 to 11 the red, green and blue
                // channels from LoveColor.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LoveColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LoveColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LoveColor.Color.B;

                // The write position advances after the full row, and the modulo keeps it in 0 to
                // 511, so 511 wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }


        }
        #endregion
    }
}
