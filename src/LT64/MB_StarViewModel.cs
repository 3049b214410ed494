/*
 * Exposes the star lighting settings and turns them into one device record per PageThread_Proc
 * call. All values live in NavigationViewModel.Instance.mixButtom.star: speed in speed1 and the
 * count in speed2, so this class only adapts types and gates writes. Every setter that stores a
 * value increments newTaskID. OPEN prepares the page through PageThreadInit if needed, sets mre,
 * selects the STAR mode and enables colour edits, and CLOSE resets mre and disables them.
 * PageThread_Proc reads the same properties back and writes them into the current row of the
 * connected device's send buffer.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT64
{
    public class MB_StarViewModel : Helpers.ViewModelBase
    {
        #region Singleton
        /// <summary>
        /// Created lazily by the Instance getter; stays null until that first read.
        /// </summary>
        static MB_StarViewModel instance;
        /// <summary>
        /// The public setter lets callers swap the shared instance; null just causes a new one on
        /// the next get.
        /// </summary>
        public static MB_StarViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_StarViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        #endregion

        #region INPC Property

        /// <summary>
        /// int view over the ushort speed1, so the getter returns 0 to 65535.
        /// </summary>
        public int StarSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.star.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    // Truncates to 16 bits; 65536 is stored as 0 and -2 as 65534.
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Backed by speed2 rather than a count field, and sent as bytes 6 and 7 of the record.
        /// </summary>
        public int StarCnt
        {
            get { return NavigationViewModel.Instance.mixButtom.star.speed2; }
            set
            {
                // An unchanged value writes nothing and does not bump newTaskID.
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush StarColor
        {
            // Builds a new opaque brush from the stored bytes on each read; changing the returned
            // brush does not update the settings.
            get { return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.star.r, NavigationViewModel.Instance.mixButtom.star.g, NavigationViewModel.Instance.mixButtom.star.b)); }
            set {
                // Colours arriving while the page is disabled are ignored, not queued.
                if (IsEnabled)
                {
                    // Alpha is ignored, so only a change in R, G or B is stored and counted.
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

        #region ICommand

        public override void LoadedCmd_Execute(object parameter)
        {
            // Pushes a fixed string through PageCmd, so loading uses the same command parsing as
            // any other page action.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" and "OPEN" both match. A null, non-string or unknown
            // parameter throws before any state changes.
            switch ((MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true))
            {
                case MB_StarPageCmd.OPEN:
                    // After tPage has been set, OPEN reuses it instead of calling PageThreadInit
                    // again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    // Set here and reset on CLOSE, so repeated OPENs just set it again.
                    mre.Set();
                    // Other mode pages write their own value into MB_Mode on OPEN, so the last
                    // page opened wins.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                    // Incremented on every OPEN, even with no setting changed.
                    newTaskID++;
                    // Enabled last, after mode and counter, and this is what lets StarColor start
                    // accepting values.
                    IsEnabled = true;
                    break;
                case MB_StarPageCmd.CLOSE:
                    // Closing keeps MB_Mode and the stored star values; nothing is sent back to
                    // defaults.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        #endregion

        #region ICommand

        /// <summary>
        /// Writes one record into the row at writeAddr of the selected connection, then advances
        /// writeAddr. Bytes 3 and 8 are not written, so they keep the row's earlier contents.
        /// </summary>
        public override void PageThread_Proc()
        {
            // When conn_index is -1, the call returns without touching any buffer.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Unlike the rotation and wave records, byte 2 here comes from the shared
                // mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Bytes 4 and 5 hold the speed low byte first: 1000 (0x3E8) gives 232 and 3.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((StarSpeed) >> 8);
                // The count uses the same little-endian split in bytes 6 and 7: 5 gives 5 and 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)((StarCnt) >> 8);
                // StarColor is read three times, building a separate brush for each channel.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StarColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StarColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StarColor.Color.B;
                // Advances only after all bytes are written to the same row. The modulo wraps 511
                // back to 0 so the index stays inside the 512-row buffer.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
