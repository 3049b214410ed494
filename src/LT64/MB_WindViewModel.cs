/*
 * Exposes the wind lighting settings, speed, direction and colour, and queues them as device
 * records. Values are kept only in NavigationViewModel.Instance.mixButtom.wind, which the
 * properties read and write directly. Each stored change bumps newTaskID. OPEN calls
 * PageThreadInit while tPage is null, sets mre, selects WIND mode and enables colour input, and
 * CLOSE resets mre and disables input. PageThread_Proc writes the values into the current
 * send-buffer row of the selected connection. This record carries no custom-RGB flag.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT64
{
    public class MB_WindViewModel : Helpers.ViewModelBase
    {
        #region Singleton
        /// <summary>
        /// Created on the first Instance read; null before that.
        /// </summary>
        static MB_WindViewModel instance;
        /// <summary>
        /// The setter can swap in another instance or clear it, in which case a new one is built on
        /// the next get.
        /// </summary>
        public static MB_WindViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_WindViewModel();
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
        /// The int getter widens the stored ushort, so it returns 0 to 65535.
        /// </summary>
        public int WindSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.wind.speed1; }
            set
            {
                // Equal input is ignored, leaving newTaskID unchanged.
                if (NavigationViewModel.Instance.mixButtom.wind.speed1 != value)
                {
                    // The cast keeps only 16 bits, so -1 is stored as 65535.
                    NavigationViewModel.Instance.mixButtom.wind.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Raw byte copied to byte 3 of each record.
        /// </summary>
        public byte Dir
        {
            get { return NavigationViewModel.Instance.mixButtom.wind.dir; }
            set
            {
                // Every assignment bumps newTaskID, even when the direction is the same.
                NavigationViewModel.Instance.mixButtom.wind.dir = value;
                newTaskID++;
            }
        }

        public SolidColorBrush WindColor
        {
            // Each read creates a new opaque brush, and changes to it never reach the stored
            // bytes.
            get { return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.wind.r, NavigationViewModel.Instance.mixButtom.wind.g, NavigationViewModel.Instance.mixButtom.wind.b)); }
            set {
                // Input arriving while disabled is dropped, not saved.
                if (IsEnabled)
                {
                    // R, G and B are the only channels compared; alpha is ignored.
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

        #region ICommand

        public override void LoadedCmd_Execute(object parameter)
        {
            // Executes PageCmd with a fixed string, so loading follows the normal command path.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse. A null, non-string or unknown parameter throws, and nothing
            // below runs.
            switch ((MB_WindPageCmd)Enum.Parse(typeof(MB_WindPageCmd), (string)parameter, true))
            {
                case MB_WindPageCmd.OPEN:
                    // After tPage is set, OPEN no longer calls PageThreadInit.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Each mode page writes its own value on OPEN, so MB_Mode reflects the page
                    // opened last.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WIND;
                    // Counts every OPEN as a change, with or without edits.
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_WindPageCmd.CLOSE:
                    // CLOSE keeps the stored wind values and MB_Mode unchanged.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        #endregion

        #region ICommand

        /// <summary>
        /// Fills bytes 0 to 5 and 9 to 11 of the row at writeAddr; bytes 6 to 8 keep whatever was
        /// there.
        /// </summary>
        public override void PageThread_Proc()
        {
            // When conn_index is -1, the method writes nothing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 is copied from mixButtom.mode, as in the star and stream records.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // Speed split little-endian: 400 (0x190) writes 144 to byte 4 and 1 to byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WindSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((WindSpeed) >> 8);
                // Three separate WindColor reads, each building its own brush from the same stored
                // bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WindColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WindColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WindColor.Color.B;
                // writeAddr moves only once the row is complete, and the modulo wraps 511 to 0
                // inside the 512-row buffer.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
