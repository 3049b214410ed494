/*
 * Exposes the speed, colour and custom-RGB flag kept in NavigationViewModel.Instance.mixButtom.fps
 * as bindable properties, and writes them as one row into the send buffer of the selected
 * connection. Loading the page runs PageCmd with a command name. OPEN starts the page thread once,
 * sets mre, selects the FPS mode and enables colour edits. CLOSE resets mre and disables those
 * edits. Setters change the shared settings and increment newTaskID, and PageThread_Proc reads the
 * same settings back when it builds the row.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT67
{
    public class MB_FpsViewModel : Helpers.ViewModelBase
    {
        #region static
        private static MB_FpsViewModel instance;
        /// <summary>
        /// The first read builds the single view model lazily. Assigning Instance replaces it, and
        /// a later read returns the replacement; if null is assigned, the next read builds a fresh
        /// one.
        /// </summary>
        public static MB_FpsViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_FpsViewModel();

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
        /// Has no field of its own: it reads and writes speed1 in the shared fps settings, so the
        /// page thread sees the same value. The setter narrows to UInt16, so 70000 is stored as
        /// 4464. newTaskID moves only when the stored value actually differs.
        /// </summary>
        public int FpsSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.fps.speed1;
            }
            set
            {
                if(NavigationViewModel.Instance.mixButtom.fps.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.fps.speed1 = (UInt16)value;
                    newTaskID ++;
                }
            }
        }
        /// <summary>
        /// The getter builds a new brush from the stored r, g and b on every read. The setter drops
        /// incoming colours while IsEnabled is false, and counts a change only when at least one
        /// channel differs.
        /// </summary>
        public SolidColorBrush FpsColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.fps.r, NavigationViewModel.Instance.mixButtom.fps.g, NavigationViewModel.Instance.mixButtom.fps.b));
            }
            set
            {
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.fps.r != value.Color.R || NavigationViewModel.Instance.mixButtom.fps.g != value.Color.G || NavigationViewModel.Instance.mixButtom.fps.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.fps.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.fps.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.fps.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        /// <summary>
        /// Unlike speed and colour, this setter increments newTaskID even when the same byte is
        /// written again.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.fps.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.fps.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion


        #region 绑定命令
        public override void LoadedCmd_Execute(object parameter)
        {
            // Passes the string from HiddenStrings.Get to PageCmd, so loading the page goes
            // through PageCmd_Execute with that string as the command name.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an MB_FpsPageCmd member, matched without
            // regard to case. A non-string fails the cast, and an unknown name makes Enum.Parse
            // throw.
            MB_FpsPageCmd tParam = (MB_FpsPageCmd)Enum.Parse(typeof(MB_FpsPageCmd), (string)parameter, true);

            switch (tParam)
            {
                case MB_FpsPageCmd.OPEN:
                    {
                        // The thread is created only while tPage is still null, so repeated OPEN
                        // commands reuse it. mre.Set then lets it proceed.
                        if (tPage == null)//初始化线程
                            PageThreadInit(30);

                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.FPS;
                        newTaskID ++;
                        // IsEnabled is set last, and until it is true the FpsColor setter ignores
                        // colour changes.
                        IsEnabled = true;
                    }
                    break;
                case MB_FpsPageCmd.CLOSE:
                    {
                        // CLOSE leaves the thread and tPage in place, so a later OPEN skips
                        // PageThreadInit and only sets mre again.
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
            // A conn_index of -1 means no connection is selected, and nothing is written.
            // Otherwise one row of sendBuf.data at the current writeAddr is filled, starting with
            // fixed bytes 0, 1 and 2 (0x16 for this page).
            if(NavigationViewModel.Instance.conn_index != -1)
            {
                //报文计算
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08; //键盘操作
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05; //数值命令设置
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x16; //主命令设置
                //保留
                //有效数据
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)FpsSpeed; //速度，低字节
                // The speed is split low byte first: 300 (0x012C) gives byte 4 = 0x2C and byte 5 =
                // 0x01. Bytes 3, 6 and 7 are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(FpsSpeed >> 8); //速度，高字节

                // Byte 8 carries the custom-RGB flag, and bytes 9 to 11 the red, green and blue
                // channels, each read through a fresh FpsColor brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = FpsColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = FpsColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = FpsColor.Color.B;

                // The write position advances only after the whole row is filled, and wraps at
                // 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }


        }
        #endregion
    }
}
