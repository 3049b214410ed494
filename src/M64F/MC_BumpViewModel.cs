/*
 * Reads and writes the bump speed, colour and custom-colour byte straight from
 * NavigationViewModel.Instance.mixCircle.bump, so the view's bindings and the packet builder share
 * the same stored values. Setters increment newTaskID once a value has changed. Sending OPEN
 * through PageCmd creates the page thread on first use, sets mre, switches MC_Mode to
 * MC_MODE_CMD.BUMP and enables the page; CLOSE resets mre and disables it. PageThread_Proc writes
 * those values into the slot at writeAddr of the current connection's send buffer, then advances
 * writeAddr within 0 to 511.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// </summary>
    public class MC_BumpViewModel : Helpers.ViewModelBase
    {
        #region Property  .    

        #region  member.    

        #region Singleton  .                          

        /// <summary>
        /// The one and only instance for this singleton class.
        /// </summary>
        private static MC_BumpViewModel _Instance;

        /// <summary>
        /// Gets the one and only <see cref="MC_BumpViewModel"/> instance.
        /// </summary>
        /// <returns>The only <see cref="MC_BumpViewModel"/> instance.</returns>
        public static MC_BumpViewModel Instance
        {
            // Lazily created on the first read and returned on every later one.
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_BumpViewModel();
                }

                return _Instance;
            }

            // Overwrites the shared instance; setting null makes the next read create a fresh one.
            set
            {
                _Instance = value;
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Sets and gets the BumpSpeed property.
        /// </summary>
        public int BumpSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.bump.speed1;
            }

            set
            {
                // No change, no bump: equal values return here.
                if (NavigationViewModel.Instance.mixCircle.bump.speed1 == value)
                {
                    return;
                }
                // In an unchecked context only the low 16 bits survive the cast, so 131072 is
                // stored as 0.
                NavigationViewModel.Instance.mixCircle.bump.speed1 = (ushort)(value);
                newTaskID++;
            }
        }


        /// <summary>
        /// Sets and gets the BumpColor property.
        /// </summary>
        public SolidColorBrush BumpColor
        {
            get
            {
                // Builds a fresh brush on each read, with alpha fixed at 255 by Color.FromRgb.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.bump.r, NavigationViewModel.Instance.mixCircle.bump.g, NavigationViewModel.Instance.mixCircle.bump.b));
            }

            set
            {
                // A brush differing only in alpha is treated as unchanged; a null value throws on
                // value.Color.
                if (NavigationViewModel.Instance.mixCircle.bump.r == value.Color.R && NavigationViewModel.Instance.mixCircle.bump.g == value.Color.G && NavigationViewModel.Instance.mixCircle.bump.b == value.Color.B)
                {
                    return;
                }
                NavigationViewModel.Instance.mixCircle.bump.r = value.Color.R;
                NavigationViewModel.Instance.mixCircle.bump.g = value.Color.G;
                NavigationViewModel.Instance.mixCircle.bump.b = value.Color.B;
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
                return NavigationViewModel.Instance.mixCircle.bump.isCustomRGB;
            }

            // Writes and bumps newTaskID without checking for an equal value.
            set
            {
                NavigationViewModel.Instance.mixCircle.bump.isCustomRGB = value;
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
            // Passes a string from StringTable.Decoder to PageCmd, so page loading is handled by
            // PageCmd_Execute.
            PageCmd.Execute(StringTable.Decoder.Get(16800));
        }

        /// <summary>
        /// Get wether when will intercept current page command (PageCmd).
        /// </summary>
        /// <param name="parameter">As string.</param>
        /// <returns>Weather page_cmd will execute.</returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Accept current page command (PageCmd) and process it.
        /// </summary>
        /// <param name="parameter">As string.</param>
        public override void PageCmd_Execute(object parameter)
        {
            // Matches MC_BumpPageCmd names without regard to case. A null or non-string parameter,
            // or an unknown name, throws. A numeric string for an undefined value matches neither
            // case.
            MC_BumpPageCmd cmd = (MC_BumpPageCmd)Enum.Parse(typeof(MC_BumpPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_BumpPageCmd.OPEN:
                    {
                        //视图可能没有加载，打开时，触发定时器
                        if (tPage == null) { PageThreadInit(30); }

                        // OPEN sets mre and CLOSE resets it.
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BUMP;
                        // Reopening counts as a change even with no property set.
                        newTaskID++;

                        this.IsEnabled = true;
                    }
                    break;
                case MC_BumpPageCmd.CLOSE:
                    {
                        // tPage is not touched here; while it stays non-null, the next OPEN skips
                        // PageThreadInit.
                        mre.Reset();

                        this.IsEnabled = false;
                    }
                    break;
            }
            return;
        }

        /// <summary>
        /// Nothing is written while conn_index is -1; otherwise every write uses the current
        /// writeAddr of that connection.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Byte 3 is a constant for this effect. Bytes 2, 6 and 7 are not set and keep what
                // the slot held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 11;
                // On a little-endian machine, the speed's low byte goes to byte 4 and its high
                // byte to byte 5, e.g. 260 (0x0104) gives 0x04 and 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = BitConverter.GetBytes(BumpSpeed)[0];
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = BitConverter.GetBytes(BumpSpeed)[1];
                // Byte 8 takes the flag and bytes 9 to 11 take R, G and B, each from a new
                // BumpColor brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BumpColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BumpColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BumpColor.Color.B;
                // The increment and modulo keep writeAddr in range: 511 becomes 0, so the 512
                // slots are reused in turn.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
