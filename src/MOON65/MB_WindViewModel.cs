/*
 * Holds the wind lighting settings (speed, direction and colour) and writes them into rows of the
 * active connection's send buffer. Every property works directly on
 * NavigationViewModel.Instance.mixButtom.wind, and accepted edits increment the inherited
 * newTaskID. PageCmd_Execute handles OPEN by preparing the page thread once, setting mre, choosing
 * wind as the mode and enabling colour edits. It handles CLOSE by resetting mre and disabling
 * those edits. PageThread_Proc copies the settings into one send-buffer row per call and wraps the
 * write index at 512.
 */
using Helpers;

using System;

using System.Windows.Media;

namespace RenraDex.Keyboard.MOON65
{
    public class MB_WindViewModel : ViewModelBase
    {
        #region Singleton Mode
        /// <summary>
        /// Backing store for Instance, created on the first read.
        /// </summary>
        private static MB_WindViewModel _instance;
        /// <summary>
        /// Lazy, unlocked creation. Setting Instance to null means the next read builds a new view
        /// model.
        /// </summary>
        public static MB_WindViewModel Instance
        {
            get { if (_instance == null) { _instance = new MB_WindViewModel(); } return _instance; }
            set { _instance = value; }
        }
        #endregion

        /// <summary>
        /// Stored in wind.speed1 as UInt16, so 65536 becomes 0. Assigning the stored value is
        /// ignored and does not change newTaskID.
        /// </summary>
        public int WindSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.wind.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wind.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wind.speed1 = (UInt16)value;
                    ++newTaskID;
                }
            }
        }

        /// <summary>
        /// No change check here, so every assignment writes wind.dir and bumps newTaskID.
        /// </summary>
        public byte Dir
        {
            get { return NavigationViewModel.Instance.mixButtom.wind.dir; }
            set { NavigationViewModel.Instance.mixButtom.wind.dir = value; ++newTaskID; }
        }
        /// <summary>
        /// The getter returns a new fully opaque brush from wind.r, g and b. The setter works only
        /// while IsEnabled is true and stores all three channels when any channel differs.
        /// </summary>
        public SolidColorBrush WindColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wind.r, NavigationViewModel.Instance.mixButtom.wind.g, NavigationViewModel.Instance.mixButtom.wind.b)); }
            set
            {
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.wind.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.wind.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mixButtom.wind.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.wind.r = value.Color.R; NavigationViewModel.Instance.mixButtom.wind.g = value.Color.G; NavigationViewModel.Instance.mixButtom.wind.b = value.Color.B;
                        ++newTaskID;
                    }
                }
            }
        }

        /// <summary>
        /// On load, sends the result of kbLight2Config.Ok__(kbLight1Config.p_hid__) through
        /// PageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(kbLight2Config.Ok__(kbLight1Config.p_hid__));
        }

        /// <summary>
        /// Never disables the page command.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Command names match without regard to case. The string cast and Enum.Parse throw on
            // a non-string or unknown value.
            switch ((mb_wind_page_cmd)Enum.Parse(typeof(mb_wind_page_cmd), (string)parameter, true))
            {
                case mb_wind_page_cmd.OPEN:
                    // PageThreadInit(30) is called only while tPage is null, so reopening reuses
                    // the same thread.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    // Makes wind the shared mode and bumps newTaskID even if no wind field
                    // changed.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WIND;
                    ++newTaskID;
                    // Enabled after the mode is set, so WindColor changes count only once the page
                    // is open.
                    IsEnabled = true;
                    break;

                case mb_wind_page_cmd.CLOSE:
                    // CLOSE resets mre and IsEnabled and keeps tPage for the next OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Writes bytes 0 to 5 and 9 to 11 of the row at writeAddr, then advances writeAddr. The
        /// whole step is skipped when conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 takes mixButtom.mode, and byte 3 takes the wind direction.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // Low byte first: a speed of 600 gives byte 4 = 600 & 0xFF = 88 and byte 5 = 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WindSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WindSpeed >> 8);
                // Byte 8 is not written on this page. Each WindColor read builds a new brush from
                // the stored channels.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WindColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WindColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WindColor.Color.B;
                // writeAddr steps forward and wraps to 0 after 511, so rows are reused in a
                // 512-row ring.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
