/*
 * Exposes the star lighting settings kept in NavigationViewModel.Instance.mixButtom.star, namely a
 * speed, a count and a colour, and writes them as one report into the connected device's send
 * buffer. Setters change the shared struct directly and increment newTaskID only when a value
 * actually changes. Opening the page builds the page thread once, signals mre, sets MB_Mode to
 * STAR and enables colour edits. Closing resets mre and disables them. PageThread_Proc serializes
 * the current values into the next ring slot.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;


namespace RenraDex.Keyboard.LT67
{
    public class MB_StarViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the single instance; it is null until the first Instance read.
        /// </summary>
        private static MB_StarViewModel _Instance = null;

        #region 单例
        /// <summary>
        /// The instance is created lazily on first get. The setter allows replacement, and a null
        /// assignment causes a rebuild on the next get.
        /// </summary>
        public static MB_StarViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_StarViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }
        #endregion

        #region 公共参数
        /// <summary>
        /// speed1 is a UInt16, so the getter returns 0 to 65535. Writing an equal value does not
        /// touch newTaskID.
        /// </summary>
        public int StarSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.star.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    // Out-of-range values wrap in the cast. For example, 65536 is stored as 0 and
                    // -2 as 65534.
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// StarCnt is stored in the struct's speed2 field and follows the same compare, cast and
        /// increment pattern as StarSpeed.
        /// </summary>
        public int StarCnt
        {
            get { return NavigationViewModel.Instance.mixButtom.star.speed2; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Every get returns a new opaque brush built from the stored channel bytes. Setting the
        /// brush's own Color afterwards does not reach the struct.
        /// </summary>
        public SolidColorBrush StarColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.star.r, NavigationViewModel.Instance.mixButtom.star.g, NavigationViewModel.Instance.mixButtom.star.b));
            }
            set
            {
                // Assignments are discarded while IsEnabled is false, which holds after Close.
                if (IsEnabled)
                {
                    // Only a change in R, G or B counts; the same colour with a different alpha is
                    // ignored.
                    if (NavigationViewModel.Instance.mixButtom.star.r != value.Color.R || NavigationViewModel.Instance.mixButtom.star.g != value.Color.G || NavigationViewModel.Instance.mixButtom.star.b != value.Color.B)
                    {

                        NavigationViewModel.Instance.mixButtom.star.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.star.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.star.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        #endregion

        #region 页面方法

        /// <summary>
        /// Page load is forwarded as the "Open" page command.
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
            // Parsing ignores case, so "Open" and "OPEN" both select OPEN. A null, non-string or
            // unknown name throws here, before any state changes.
            MB_StarPageCmd cmdName = (MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true);
            switch (cmdName)
            {
                case MB_StarPageCmd.OPEN:
                    // Reopening the page reuses the existing thread and only sets mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();              //开启页面线程

                    // STAR becomes the active mode, and newTaskID is incremented just as a setter
                    // edit would do.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                    newTaskID++;
                    IsEnabled = true;

                    break;
                case MB_StarPageCmd.CLOSE:
                    mre.Reset();            //关闭页面线程
                    // Clearing IsEnabled blocks StarColor writes until the page is opened again.
                    IsEnabled = false;
                    break;
            }


        }

        /// <summary>
        /// Writes a single row at sendBuf.writeAddr of the connection chosen by conn_index and then
        /// advances the index. If conn_index is -1, the method does nothing.
        /// </summary>
        public override void PageThread_Proc()
        {
            //tPage运行
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 and 1 are fixed header values. Byte 2 copies mixButtom.mode rather than
                // a constant.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                // Both 16-bit values go low byte first. For example, StarSpeed 1000 (0x03E8) fills
                // bytes 4 and 5 with 0xE8 and 0x03, and StarCnt 20 fills bytes 6 and 7 with 0x14
                // and 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(StarCnt >> 8);

                // Bytes 9 to 11 hold R, G and B, each taken from a freshly built brush. Bytes 3
                // and 8 are not written on this page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StarColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StarColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StarColor.Color.B;

                // The index wraps modulo 512, so after row 511 the next report lands in row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }
        }
        #endregion
    }
}
