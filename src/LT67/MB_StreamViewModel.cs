/*
 * Exposes the stream lighting settings kept in NavigationViewModel.Instance.mixButtom.stream for
 * the page bindings. These are speed, direction, a custom-colour flag and a colour. Every setter
 * writes straight into that shared struct and increments newTaskID; speed and colour do so only on
 * a real change. The Open command creates the page thread once, signals mre, selects STREAM as
 * MB_Mode and enables colour edits, while Close reverses the signal and the flag. PageThread_Proc
 * copies all of these values into one send-buffer row.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;


namespace RenraDex.Keyboard.LT67
{
    public class MB_StreamViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing store for Instance; it is null until Instance is first read.
        /// </summary>
        private static MB_StreamViewModel _Instance = null;

        #region 单例
        /// <summary>
        /// The instance is built on the first get. Any caller may replace it through the setter,
        /// and setting null forces a new one on the next get.
        /// </summary>
        public static MB_StreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_StreamViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }
        #endregion

        #region 公共参数
        /// <summary>
        /// Reads widen the UInt16 speed1 field, so the result lies in 0 to 65535. An unchanged
        /// value skips the newTaskID increment.
        /// </summary>
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.stream.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.stream.speed1 != value)
                {
                    // Values outside the UInt16 range wrap. For example, 65537 is stored as 1.
                    NavigationViewModel.Instance.mixButtom.stream.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Dir has no equality check, so every assignment, even of the same byte, increments
        /// newTaskID.
        /// </summary>
        public byte Dir
        {
            get { return NavigationViewModel.Instance.mixButtom.stream.dir; }
            set
            {
                NavigationViewModel.Instance.mixButtom.stream.dir = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Same as Dir: each assignment counts as a change and bumps newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.stream.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.stream.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Each read produces a new opaque SolidColorBrush from the r, g and b bytes of the shared
        /// struct.
        /// </summary>
        public SolidColorBrush StreamColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.stream.r, NavigationViewModel.Instance.mixButtom.stream.g, NavigationViewModel.Instance.mixButtom.stream.b));
            }
            set
            {
                // Colour writes are refused while IsEnabled is false, which is the state after
                // Close.
                if (IsEnabled)
                {
                    // The channels are stored and newTaskID bumped only if R, G or B differs;
                    // alpha is not compared.
                    if (NavigationViewModel.Instance.mixButtom.stream.r != value.Color.R || NavigationViewModel.Instance.mixButtom.stream.g != value.Color.G || NavigationViewModel.Instance.mixButtom.stream.b != value.Color.B)
                    {

                        NavigationViewModel.Instance.mixButtom.stream.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.stream.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.stream.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }



        #endregion

        #region 页面方法

        /// <summary>
        /// Page load reuses the command path by executing "Open".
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
            // The case-insensitive parse accepts "Open" for OPEN. A null, non-string or unknown
            // parameter throws, and members other than OPEN and CLOSE leave everything unchanged.
            MB_StreamPageCmd cmdName = (MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true);
            switch (cmdName)
            {
                case MB_StreamPageCmd.OPEN:
                    // Only the first Open creates the thread; later ones only signal mre.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();              //开启页面线程

                    // STREAM becomes the active mode, and newTaskID is incremented before
                    // IsEnabled turns on.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true;

                    break;
                case MB_StreamPageCmd.CLOSE:
                    mre.Reset();            //关闭页面线程
                    // After this, StreamColor assignments are ignored until the next Open.
                    IsEnabled = false;
                    break;
            }


        }

        /// <summary>
        /// Writes one row at sendBuf.writeAddr for the fastConnList entry selected by conn_index
        /// and then advances writeAddr. A conn_index of -1 skips everything.
        /// </summary>
        public override void PageThread_Proc()
        {
            //tPage运行
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 copies mixButtom.mode, and byte 3 below carries the direction byte.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;

                // Bytes 9 to 11 are written before byte 8 and bytes 4 and 5, but every byte lands
                // in the same row before writeAddr moves, so the order makes no difference. Each
                // channel comes from its own freshly built brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StreamColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StreamColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StreamColor.Color.B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                // Speed is stored low byte first. For example, 258 (0x0102) gives 0x02 in byte 4
                // and 0x01 in byte 5. Bytes 6 and 7 are not written on this page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                // Incrementing and then taking the result modulo 512 keeps writeAddr inside 0 to
                // 511, so 511 wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }
        }
        #endregion
    }
}
