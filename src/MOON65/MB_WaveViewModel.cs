/*
 * Manages the wave lighting settings (speed, custom-RGB flag and colour) and emits them as rows in
 * the active connection's send buffer. Its properties are pass-throughs to
 * NavigationViewModel.Instance.mixButtom.wave, and changes increment the inherited newTaskID.
 * PageCmd_Execute opens the page by setting up the page thread once, setting mre, selecting wave
 * as the mode and enabling colour edits. Closing resets mre and the flag. PageThread_Proc writes
 * the current settings into one row per call and wraps the row index at 512.
 */
using Helpers;

using System;

using System.Windows.Media;

namespace RenraDex.Keyboard.MOON65
{
    public class MB_WaveViewModel : ViewModelBase
    {
        #region Singleton Mode
        /// <summary>
        /// Holds the singleton once Instance has first been read.
        /// </summary>
        private static MB_WaveViewModel _instance;
        /// <summary>
        /// Built on first use without locking. The setter can overwrite it, and a null value is
        /// rebuilt on the next read.
        /// </summary>
        public static MB_WaveViewModel Instance
        {
            get { if (_instance == null) { _instance = new MB_WaveViewModel(); } return _instance; }
            set { _instance = value; }
        }
        #endregion

        /// <summary>
        /// Kept as UInt16 in wave.speed1, so out-of-range values are cut to 16 bits: 70000 is
        /// stored as 4464. Equal values do not bump newTaskID.
        /// </summary>
        public int WaveSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.wave.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wave.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wave.speed1 = (UInt16)value;
                    ++newTaskID;
                }
            }
        }

        /// <summary>
        /// Each read makes a new brush with full alpha from the stored channels. Writes are dropped
        /// unless IsEnabled is true, and one changed channel causes all three to be stored.
        /// </summary>
        public SolidColorBrush WaveColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wave.r, NavigationViewModel.Instance.mixButtom.wave.g, NavigationViewModel.Instance.mixButtom.wave.b)); }
            set
            {
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.wave.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.wave.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mixButtom.wave.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.wave.r = value.Color.R; NavigationViewModel.Instance.mixButtom.wave.g = value.Color.G; NavigationViewModel.Instance.mixButtom.wave.b = value.Color.B;
                        ++newTaskID;
                    }
                }
            }
        }
        /// <summary>
        /// This setter has no change test and no IsEnabled guard, so every set increments
        /// newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.wave.isCustomRGB; }
            set { NavigationViewModel.Instance.mixButtom.wave.isCustomRGB = value; ++newTaskID; }
        }

        /// <summary>
        /// Runs PageCmd with the value from kbLight2Config.Ok__(kbLight1Config.p_hid__) when the
        /// page loads.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(kbLight2Config.Ok__(kbLight1Config.p_hid__));
        }

        /// <summary>
        /// The page command can always run.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored when parsing. A non-string parameter or an unknown name throws
            // before the switch is reached.
            switch ((mb_wave_page_cmd)Enum.Parse(typeof(mb_wave_page_cmd), (string)parameter, true))
            {
                case mb_wave_page_cmd.OPEN:
                    // The page thread is only initialised while tPage is null. A repeated OPEN
                    // only sets mre.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    // Selects wave as the shared mode and bumps newTaskID regardless of whether
                    // any setting changed.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WAVE;
                    ++newTaskID;
                    // Set after the mode switch, so WaveColor edits are accepted only from this
                    // point on.
                    IsEnabled = true;
                    break;

                case mb_wave_page_cmd.CLOSE:
                    // CLOSE leaves tPage in place and only resets mre and IsEnabled.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Fills one row at writeAddr of the active connection's sendBuf and advances writeAddr.
        /// When conn_index is -1, nothing is written.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 is the constant 10 on this page, not mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 10;
                // Speed is split low byte first: 513 gives byte 4 = 1 and byte 5 = 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WaveSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WaveSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each WaveColor access builds a fresh brush from the shared wave channels, so
                // bytes 9 to 11 reflect those fields when each one is read.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WaveColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WaveColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WaveColor.Color.B;
                // The index wraps after the increment: 511 goes to 512 and then to 512 % 512 = 0.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
