/*
 * Keeps the star lighting settings (speed, count and colour) and writes them as rows into the
 * active connection's send buffer. Its properties are thin views over
 * NavigationViewModel.Instance.mixButtom.star, and each accepted change increments the inherited
 * newTaskID. PageCmd_Execute handles OPEN and CLOSE: OPEN prepares the page thread once, sets mre,
 * marks star as the mode and enables colour edits, while CLOSE reverses the event and the flag.
 * PageThread_Proc copies the current settings into one send-buffer row per call and wraps the
 * write index at 512.
 */
using Helpers;

using System;

using System.Windows.Media;

namespace RenraDex.Keyboard.MOON65
{
    public class MB_StarViewModel : ViewModelBase
    {
        #region Singleton Mode
        /// <summary>
        /// Backing field for Instance, left null until the first read.
        /// </summary>
        private static MB_StarViewModel _instance;
        /// <summary>
        /// The instance is created on demand without a lock. Assigning null makes the next read
        /// construct a new one.
        /// </summary>
        public static MB_StarViewModel Instance
        {
            get { if (_instance == null) { _instance = new MB_StarViewModel(); } return _instance; }
            set { _instance = value; }
        }
        #endregion

        /// <summary>
        /// Backed by star.speed1 as UInt16, so values above 65535 wrap: 65536 is stored as 0. An
        /// unchanged value is ignored and does not touch newTaskID.
        /// </summary>
        public int StarSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.star.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (UInt16)value;
                    ++newTaskID;
                }
            }
        }
        /// <summary>
        /// The star count is kept in star.speed2, the second speed field, with the same UInt16
        /// truncation and the same skip-if-equal rule as StarSpeed.
        /// </summary>
        public int StarCnt
        {
            get { return NavigationViewModel.Instance.mixButtom.star.speed2; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (UInt16)value;
                    ++newTaskID;
                }
            }
        }
        /// <summary>
        /// Reading always yields a new opaque brush built from star.r, g and b. Writing is ignored
        /// unless IsEnabled is true, and stores all three channels when at least one differs from
        /// the stored value.
        /// </summary>
        public SolidColorBrush StarColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.star.r, NavigationViewModel.Instance.mixButtom.star.g, NavigationViewModel.Instance.mixButtom.star.b)); }
            set
            {
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.star.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.star.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mixButtom.star.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.star.r = value.Color.R; NavigationViewModel.Instance.mixButtom.star.g = value.Color.G; NavigationViewModel.Instance.mixButtom.star.b = value.Color.B;
                        ++newTaskID;
                    }
                }
            }
        }

        /// <summary>
        /// Passes the result of kbLight2Config.Ok__(kbLight1Config.p_hid__) to PageCmd on load,
        /// instead of a literal command name.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(kbLight2Config.Ok__(kbLight1Config.p_hid__));
        }

        /// <summary>
        /// Never blocks the page command.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matching is case-insensitive. A parameter that is not a string fails the cast, and
            // an unknown name makes Enum.Parse throw.
            switch ((mb_star_page_cmd)Enum.Parse(typeof(mb_star_page_cmd), (string)parameter, true))
            {
                case mb_star_page_cmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null, so reopening the page does
                    // not create a second page thread.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    // Marks star as the mode on the shared navigation model and increments
                    // newTaskID unconditionally.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                    ++newTaskID;
                    // Enabling comes after the mode is set, so StarColor accepts edits only once
                    // the page is open.
                    IsEnabled = true;
                    break;

                case mb_star_page_cmd.CLOSE:
                    // tPage is kept on close, and only mre and IsEnabled are reset.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Builds one row at writeAddr in the active connection's sendBuf and then moves writeAddr
        /// on. The whole step is skipped when conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 copies mixButtom.mode, the shared mode byte, instead of a constant.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Speed and count are each split low byte first. A count of 258 gives byte 6 = 2
                // and byte 7 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(StarCnt >> 8);
                // Byte 8 is not set by this page. Bytes 9 to 11 hold the colour, and each
                // StarColor read builds a new brush from the shared fields.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StarColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StarColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StarColor.Color.B;
                // After the increment, the modulo keeps writeAddr in 0 to 511, so row 511 is
                // followed by row 0.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
