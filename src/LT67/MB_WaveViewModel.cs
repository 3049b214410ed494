/*
 * Exposes the wave lighting settings kept in NavigationViewModel.Instance.mixButtom.wave, namely
 * speed, colour and a custom-colour flag, and packs them into the connected device's send buffer.
 * Setters write straight into the shared struct and increment newTaskID. Open creates the page
 * thread once, signals mre, sets MB_Mode to WAVE and enables colour changes. Close resets mre and
 * disables colour changes. PageThread_Proc writes the current values into one ring-buffer row and
 * advances the write index.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;


namespace RenraDex.Keyboard.LT67
{
    public class MB_WaveViewModel : ViewModelBase
    {
        /// <summary>
        /// Null until Instance is read for the first time.
        /// </summary>
        private static MB_WaveViewModel _Instance = null;

        #region 单例
        /// <summary>
        /// The instance is created on first access. The public setter may overwrite it, and a null
        /// value triggers re-creation on the next get.
        /// </summary>
        public static MB_WaveViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_WaveViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }
        #endregion

        #region 公共参数
        /// <summary>
        /// Returns the UInt16 speed1 widened to int, so 0 to 65535. Reassigning the stored value
        /// leaves newTaskID as it is.
        /// </summary>
        public int WaveSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.wave.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wave.speed1 != value)
                {
                    // The cast wraps values outside 0 to 65535. For example, 131072 becomes 0.
                    NavigationViewModel.Instance.mixButtom.wave.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Builds a new opaque brush from the stored r, g and b bytes on every read.
        /// </summary>
        public SolidColorBrush WaveColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wave.r, NavigationViewModel.Instance.mixButtom.wave.g, NavigationViewModel.Instance.mixButtom.wave.b));
            }
            set
            {
                // If IsEnabled is false, for instance after Close, the new colour is silently
                // dropped.
                if (IsEnabled)
                {
                    // The colour is stored and newTaskID bumped only when at least one RGB channel
                    // differs.
                    if (NavigationViewModel.Instance.mixButtom.wave.r != value.Color.R || NavigationViewModel.Instance.mixButtom.wave.g != value.Color.G || NavigationViewModel.Instance.mixButtom.wave.b != value.Color.B)
                    {

                        NavigationViewModel.Instance.mixButtom.wave.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wave.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wave.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        /// <summary>
        /// This setter has no change check, so any assignment increments newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.wave.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.wave.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

        #region 页面方法

        /// <summary>
        /// Loading the page triggers the same path as an explicit "Open" command.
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
            // Accepts any letter case of an MB_WavePageCmd name. Null, non-string or unknown input
            // throws, and members other than OPEN and CLOSE are ignored.
            MB_WavePageCmd cmdName = (MB_WavePageCmd)Enum.Parse(typeof(MB_WavePageCmd), (string)parameter, true);
            switch (cmdName)
            {
                case MB_WavePageCmd.OPEN:
                    // The thread is created once; reopening only signals mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();              //开启页面线程

                    // Switches the active mode to WAVE and bumps newTaskID before colour edits are
                    // allowed.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WAVE;
                    newTaskID++;
                    IsEnabled = true;

                    break;
                case MB_WavePageCmd.CLOSE:
                    mre.Reset();            //关闭页面线程
                    // Colour assignments are ignored from here until the next Open.
                    IsEnabled = false;
                    break;
            }


        }

        /// <summary>
        /// Writes the row at sendBuf.writeAddr for the connection at conn_index, then advances
        /// writeAddr. A conn_index of -1 means no write and no advance.
        /// </summary>
        public override void PageThread_Proc()
        {
            //tPage运行
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Bytes 0 and 1 are fixed. Byte 2 is the constant 10 on this page, not
                // mixButtom.mode, and byte 3 is not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 10;

                // Speed is split low byte first. For example, 513 (0x0201) puts 0x01 in byte 4 and
                // 0x02 in byte 5. Bytes 6 and 7 stay unwritten.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(WaveSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WaveSpeed >> 8);

                // Byte 8 takes the flag, and bytes 9 to 11 take the channels, each from its own
                // WaveColor read.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WaveColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WaveColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WaveColor.Color.B;

                // Wraps at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }
        }
        #endregion
    }
}
