/*
 * Exposes the wind lighting settings kept in NavigationViewModel.Instance.mixButtom.wind, namely
 * speed, direction and colour, and writes them as one report into the connected device's send
 * buffer. Setters update the shared struct directly and increment newTaskID; speed and colour do
 * so only when the value changes. The Open command builds the page thread once, signals mre, picks
 * WIND as MB_Mode and enables colour edits, while Close resets mre and disables them.
 * PageThread_Proc fills the current ring-buffer row and advances the write index.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;


namespace RenraDex.Keyboard.LT67
{
    public class MB_WindViewModel : ViewModelBase
    {
        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        private static MB_WindViewModel _Instance = null;

        #region 单例
        /// <summary>
        /// The instance is created lazily. The public setter lets a caller replace it, and
        /// assigning null leads to a new instance on the next get.
        /// </summary>
        public static MB_WindViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_WindViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }
        #endregion

        #region 公共参数
        /// <summary>
        /// speed1 is a UInt16, so reads range from 0 to 65535. An equal assignment leaves newTaskID
        /// unchanged.
        /// </summary>
        public int WindSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.wind.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wind.speed1 != value)
                {
                    // The cast wraps, so 65540 is stored as 4.
                    NavigationViewModel.Instance.mixButtom.wind.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Dir has no equality check, so every assignment increments newTaskID, even one that
        /// repeats the stored byte.
        /// </summary>
        public byte Dir
        {
            get { return NavigationViewModel.Instance.mixButtom.wind.dir; }
            set
            {
                NavigationViewModel.Instance.mixButtom.wind.dir = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Returns a fresh opaque brush built from the stored r, g and b bytes on each read.
        /// </summary>
        public SolidColorBrush WindColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wind.r, NavigationViewModel.Instance.mixButtom.wind.g, NavigationViewModel.Instance.mixButtom.wind.b));
            }
            set
            {
                // While IsEnabled is false, which is the state after Close, colour assignments
                // have no effect.
                if (IsEnabled)
                {
                    // Only a difference in R, G or B stores the colour and bumps newTaskID; alpha
                    // is ignored.
                    if (NavigationViewModel.Instance.mixButtom.wind.r != value.Color.R || NavigationViewModel.Instance.mixButtom.wind.g != value.Color.G || NavigationViewModel.Instance.mixButtom.wind.b != value.Color.B)
                    {

                        NavigationViewModel.Instance.mixButtom.wind.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wind.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wind.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }


        #endregion

        #region 页面方法

        /// <summary>
        /// Page load is handled as an "Open" page command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("Open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse is case-insensitive. Null, non-string or unknown input throws, and members
            // other than OPEN and CLOSE do nothing.
            MB_WindPageCmd cmdName = (MB_WindPageCmd)Enum.Parse(typeof(MB_WindPageCmd), (string)parameter, true);
            switch (cmdName)
            {
                case MB_WindPageCmd.OPEN:
                    // The first Open creates the thread; later ones only set mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();              //开启页面线程

                    // Selects WIND as the active mode and increments newTaskID before enabling
                    // colour edits.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WIND;
                    newTaskID++;
                    IsEnabled = true;

                    break;
                case MB_WindPageCmd.CLOSE:
                    mre.Reset();            //关闭页面线程
                    // Colour edits stop being accepted until the next Open.
                    IsEnabled = false;
                    break;
            }


        }

        /// <summary>
        /// Writes one row at sendBuf.writeAddr for the connection at conn_index and then advances
        /// writeAddr. When conn_index is -1, the method returns without writing anything.
        /// </summary>
        public override void PageThread_Proc()
        {
            //tPage运行
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 copies mixButtom.mode, and byte 3 takes the direction.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;

                // Speed is written little-endian. For example, 772 (0x0304) gives 0x04 in byte 4
                // and 0x03 in byte 5. Bytes 6, 7 and 8 are not written on this page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WindSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WindSpeed >> 8);

                // Each channel comes from a separate WindColor read, which rebuilds the brush from
                // the shared fields.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WindColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WindColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WindColor.Color.B;

                // The modulo keeps writeAddr in 0 to 511, so after 511 it restarts at 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }
        }
        #endregion
    }
}
