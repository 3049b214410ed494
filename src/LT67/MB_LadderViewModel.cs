/*
 * Exposes the speed, colour, custom-RGB flag and direction kept in
 * NavigationViewModel.Instance.mixButtom.ladder, and writes them as one row into the send buffer
 * of the selected connection. Loading the page runs PageCmd with a command name. OPEN starts the
 * page thread once, sets mre, selects the LADDER mode and enables colour edits. CLOSE resets mre
 * and disables those edits. Of these pages, only this one also writes byte 3, which carries the
 * direction.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT67
{
    public class MB_LadderViewModel : Helpers.ViewModelBase
    {
        #region static
        private static MB_LadderViewModel instance;
        /// <summary>
        /// The first read creates the instance. The setter overrides it, and null lets the next
        /// read build a fresh one.
        /// </summary>
        public static MB_LadderViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_LadderViewModel();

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
        /// Stored in speed1 of the shared ladder settings. Narrowing to UInt16 turns 65540 into 4.
        /// newTaskID is incremented only when the value differs.
        /// </summary>
        public int LadderSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ladder.speed1;
            }
            set
            {
                if(NavigationViewModel.Instance.mixButtom.ladder.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ladder.speed1 = (UInt16)value;
                    newTaskID ++;
                }
            }
        }
        /// <summary>
        /// Every read builds a new brush from the stored r, g and b. Writes take effect only while
        /// IsEnabled is true and at least one channel changed.
        /// </summary>
        public SolidColorBrush LadderColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.ladder.r, NavigationViewModel.Instance.mixButtom.ladder.g, NavigationViewModel.Instance.mixButtom.ladder.b));
            }
            set
            {
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.ladder.r != value.Color.R || NavigationViewModel.Instance.mixButtom.ladder.g != value.Color.G || NavigationViewModel.Instance.mixButtom.ladder.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.ladder.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.ladder.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.ladder.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        /// <summary>
        /// Always increments newTaskID on write, even for a repeated value.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// Stores the direction byte in the shared ladder settings, and increments newTaskID on
        /// every write, whether or not the byte changed.
        /// </summary>
        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ladder.dir;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.ladder.dir = value;
                newTaskID++;
            }
        }
        #endregion


        #region 绑定命令
        public override void LoadedCmd_Execute(object parameter)
        {
            // Feeds the string from HiddenStrings.Get to PageCmd, so loading the page reaches
            // PageCmd_Execute with it.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string holding an MB_LadderPageCmd name, matched
            // case-insensitively. Anything else throws from the cast or from Enum.Parse.
            MB_LadderPageCmd tParam = (MB_LadderPageCmd)Enum.Parse(typeof(MB_LadderPageCmd), (string)parameter, true);

            switch (tParam)
            {
                case MB_LadderPageCmd.OPEN:
                    {
                        // PageThreadInit runs only while tPage is null, so later OPEN commands
                        // just set mre again.
                        if (tPage == null)//初始化线程
                            PageThreadInit(30);

                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.LADDER;
                        newTaskID ++;
                        // Until this line runs, LadderColor writes are dropped. Dir, speed and the
                        // custom-RGB flag are not gated this way.
                        IsEnabled = true;
                    }
                    break;
                case MB_LadderPageCmd.CLOSE:
                    {
                        mre.Reset();
                        // Only mre and IsEnabled change here. The thread and tPage remain for the
                        // next OPEN.
                        IsEnabled = false;
                    }
                    break;
            }
        }
        #endregion

        #region 线程
        public override void PageThread_Proc()
        {
            // When conn_index is -1, no row is written. Otherwise bytes 0 to 5 and 8 to 11 of the
            // row at writeAddr are filled.
            if(NavigationViewModel.Instance.conn_index != -1)
            {
                //报文计算
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08; //键盘操作
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05; //数值命令设置
                // Byte 2 is 0x0b on this page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x0b; //主命令设置
                // Byte 3 carries Dir, and is written as given with no range check.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                   NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir; //方向设置
                //有效数据
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LadderSpeed; //速度，低字节
                // Low then high byte of the speed: 258 (0x0102) gives byte 4 = 0x02 and byte 5 =
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LadderSpeed >> 8); //速度，高字节

                // Byte 8 holds the custom-RGB flag, followed by red, green and blue in bytes 9 to
                // 11 from LadderColor.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LadderColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LadderColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LadderColor.Color.B;

                // Moves to the next row only once this row is complete, and wraps at 512: 511
                // becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }


        }
        #endregion
    }
}
