/*
 * Lets the view bind to the breath settings held in NavigationViewModel.Instance.mixCircle.breath:
 * a speed, an RGB colour and a custom-colour byte. All three are read and written in place, with
 * newTaskID incremented after each accepted change. The OPEN page command sets up the page thread
 * if tPage is null, sets mre, makes MC_MODE_CMD.BREATH the current MC_Mode and enables the page;
 * CLOSE resets mre and disables the page. PageThread_Proc turns the current values into one packet
 * in the connected device's send buffer at writeAddr, then moves writeAddr forward, wrapping at
 * 512.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// </summary>
    public class MC_BreathViewModel : Helpers.ViewModelBase
    {
        #region Property  .    

        #region  member.    

        #region Singleton  .                          

        /// <summary>
        /// The one and only instance for this singleton class.
        /// </summary>
        private static MC_BreathViewModel _Instance;

        /// <summary>
        /// Gets the one and only <see cref="MC_BreathViewModel"/> instance.
        /// </summary>
        /// <returns>The only <see cref="MC_BreathViewModel"/> instance.</returns>
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_BreathViewModel();
                }

                return _Instance;
            }

            // Replacing the instance affects every later caller; null leads to a new instance on
            // the next read.
            set
            {
                _Instance = value;
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Sets and gets the BreathSpeed property.
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.speed1;
            }

            set
            {
                // Same value: no write and no newTaskID bump.
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 == value)
                {
                    return;
                }
                // In an unchecked context the cast keeps the low 16 bits, so 65537 becomes 1.
                NavigationViewModel.Instance.mixCircle.breath.speed1 = (ushort)(value);
                newTaskID++;
            }
        }

        /// <summary>
        /// Sets and gets the BreathColor property.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get
            {
                // The brush is new on every read and always opaque, as Color.FromRgb sets alpha to
                // 255.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r, NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b));
            }

            set
            {
                // Compares R, G and B only, so the incoming alpha is ignored. A null brush throws
                // when its Color is read.
                if (NavigationViewModel.Instance.mixCircle.breath.r == value.Color.R && NavigationViewModel.Instance.mixCircle.breath.g == value.Color.G && NavigationViewModel.Instance.mixCircle.breath.b == value.Color.B)
                {
                    return;
                }
                NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                newTaskID++;
            }
        }

        /// <summary>
        /// Sets and gets the IsCustomRGB property.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.isCustomRGB;
            }

            // There is no comparison with the old byte, so each assignment bumps newTaskID.
            set
            {
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion

        /// <summary>
        /// Called when this page load
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // A string from StringTable.Decoder is executed as a page command, so page loading
            // takes the PageCmd_Execute path.
            PageCmd.Execute(StringTable.Decoder.Get(16800));
        }

        /// <summary>
        /// Get wether when will intercept current page command (PageCmd).
        /// </summary>
        /// <param name="parameter">As string.</param>
        /// <returns>Weather page_cmd will execute.</returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            // Always true; unknown commands are dealt with in PageCmd_Execute.
            return true;
        }

        /// <summary>
        /// Accept current page command (PageCmd) and process it.
        /// </summary>
        /// <param name="parameter">As string.</param>
        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored when matching MC_BreathPageCmd names. Null, a non-string or an
            // unknown name throws. A numeric string for an undefined value parses and reaches
            // neither case.
            MC_BreathPageCmd cmd = (MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_BreathPageCmd.OPEN:
                    {
                        //视图可能没有加载，打开时，触发定时器
                        if (tPage == null) { PageThreadInit(30); }

                        // Set here and reset on CLOSE.
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BREATH;
                        // Raised on every OPEN, so reopening counts as a change.
                        newTaskID++;

                        this.IsEnabled = true;
                    }
                    break;
                case MC_BreathPageCmd.CLOSE:
                    {
                        // tPage is not cleared; while it stays non-null, the next OPEN goes
                        // straight to mre.Set.
                        mre.Reset();

                        this.IsEnabled = false;
                    }
                    break;
            }
            return;
        }

        /// <summary>
        /// Returns without writing while conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Byte 3 holds this effect's own constant, not MC_Mode. Bytes 2, 6 and 7 are left
                // as the slot had them.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 3;
                // BitConverter.GetBytes uses machine byte order. On little-endian hardware, speed
                // 1000 (0x03E8) yields 0xE8 in byte 4 and 0x03 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = BitConverter.GetBytes(BreathSpeed)[0];
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = BitConverter.GetBytes(BreathSpeed)[1];
                // Bytes 8 to 11 carry the flag and then R, G, B; each BreathColor read builds its
                // own brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;
                // writeAddr always ends in 0 to 511: after slot 511 the next packet goes to slot
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
