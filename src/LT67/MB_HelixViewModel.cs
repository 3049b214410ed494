/*
 * Exposes the speed, colour and custom-RGB flag kept in
 * NavigationViewModel.Instance.mixButtom.helix, and writes them as one row into the send buffer of
 * the selected connection. Loading the page runs PageCmd with a command name. OPEN starts the page
 * thread once, sets mre, selects the HELIX mode and enables colour edits, while CLOSE resets mre
 * and disables them. Setters increment newTaskID after changing the shared settings, and
 * PageThread_Proc reads them back to build the row.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT67
{
    public class MB_HelixViewModel : Helpers.ViewModelBase
    {
        #region static
        private static MB_HelixViewModel instance;
        /// <summary>
        /// Lazily creates the single instance on first read. The setter swaps in another instance,
        /// and null causes the next read to build a new one.
        /// </summary>
        public static MB_HelixViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_HelixViewModel();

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
        /// Backed by speed1 of the shared helix settings, not a local field. The setter narrows to
        /// UInt16, so 65537 is stored as 1. An equal value leaves newTaskID unchanged.
        /// </summary>
        public int HelixSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.helix.speed1;
            }
            set
            {
                if(NavigationViewModel.Instance.mixButtom.helix.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.helix.speed1 = (UInt16)value;
                    newTaskID ++;
                }
            }
        }
        /// <summary>
        /// Each read returns a new brush built from the stored channels. Writes are ignored until
        /// IsEnabled is true, and a write counts as a change only if at least one of r, g or b
        /// differs.
        /// </summary>
        public SolidColorBrush HelixColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.helix.r, NavigationViewModel.Instance.mixButtom.helix.g, NavigationViewModel.Instance.mixButtom.helix.b));
            }
            set
            {
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.helix.r != value.Color.R || NavigationViewModel.Instance.mixButtom.helix.g != value.Color.G || NavigationViewModel.Instance.mixButtom.helix.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.helix.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.helix.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.helix.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        /// <summary>
        /// Increments newTaskID on every write, including when the value is unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.helix.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.helix.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion


        #region 绑定命令
        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends the string from HiddenStrings.Get through PageCmd, so loading runs the same
            // command path as an explicit command.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Expects a string naming an MB_HelixPageCmd member, matched without regard to case. A
            // non-string or an unknown name throws.
            MB_HelixPageCmd tParam = (MB_HelixPageCmd)Enum.Parse(typeof(MB_HelixPageCmd), (string)parameter, true);

            switch (tParam)
            {
                case MB_HelixPageCmd.OPEN:
                    {
                        // The thread is created only on the first OPEN, while tPage is null. After
                        // that, mre.Set is what lets the existing thread run.
                        if (tPage == null)//初始化线程
                            PageThreadInit(30);

                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.HELIX;
                        newTaskID ++;
                        IsEnabled = true;
                    }
                    break;
                case MB_HelixPageCmd.CLOSE:
                    {
                        mre.Reset();
                        // Clearing IsEnabled makes later HelixColor writes no-ops until the next
                        // OPEN. The thread itself is not disposed.
                        IsEnabled = false;
                    }
                    break;
            }
        }
        #endregion

        #region 线程
        public override void PageThread_Proc()
        {
            // Skips the write entirely when conn_index is -1. Otherwise it fills the row at the
            // current writeAddr.
            if(NavigationViewModel.Instance.conn_index != -1)
            {
                //报文计算
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08; //键盘操作
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05; //数值命令设置
                // Byte 2 is 0x17 on this page, while bytes 0 and 1 match the other pages.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x17; //主命令设置
                //保留
                //有效数据
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)HelixSpeed; //速度，低字节
                // The speed is stored little-endian in bytes 4 and 5: 513 (0x0201) gives byte 4 =
                // 0x01 and byte 5 = 0x02. Bytes 3, 6 and 7 stay untouched.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(HelixSpeed >> 8); //速度，高字节

                // Byte 8 is the custom-RGB flag, and bytes 9 to 11 hold red, green and blue, each
                // read from a newly built HelixColor brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = HelixColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = HelixColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = HelixColor.Color.B;

                // Advancing only after all bytes are written keeps the row complete. The modulo
                // wraps 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;


            }


        }
        #endregion
    }
}
