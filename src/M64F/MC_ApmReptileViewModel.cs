/*
 * Keeps none of the effect values in fields of its own. Its speed, colour and custom-colour
 * properties read and write NavigationViewModel.Instance.mixCircle.apm_reptile directly, and each
 * accepted change increments newTaskID. An OPEN page command sets up the page thread if tPage is
 * null, sets mre, makes MC_MODE_CMD.APM_REPTILE the current MC_Mode and enables the page; CLOSE
 * resets mre and disables it. PageThread_Proc copies the current values into one slot of the
 * connected device's send buffer and moves the write index on, wrapping at 512.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// </summary>
    public class MC_ApmReptileViewModel: Helpers.ViewModelBase
    {
        #region Property  .    

        #region  member.    

        #region Singleton  .                          

        /// <summary>
        /// The one and only instance for this singleton class.
        /// </summary>
        private static MC_ApmReptileViewModel _Instance;

        /// <summary>
        /// Gets the one and only <see cref="MC_ApmReptileViewModel"/> instance.
        /// </summary>
        /// <returns>The only <see cref="MC_ApmReptileViewModel"/> instance.</returns>
        public static MC_ApmReptileViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_ApmReptileViewModel();
                }

                return _Instance;
            }

            // Assigning null makes the next read build a fresh instance; assigning another object
            // makes every later read return that object.
            set
            {
                _Instance = value;
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Sets and gets the ApmReptileSpeed property.
        /// </summary>
        public int ApmReptileSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apm_reptile.speed1;
            }

            set
            {
                // An equal value returns early, so rebinding the same speed leaves newTaskID
                // unchanged.
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 == value)
                {
                    return;
                }
                // In an unchecked context the cast keeps only the low 16 bits, e.g. 70000 is
                // stored as 4464.
                NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (ushort)(value);
                newTaskID++;
            }
        }


        /// <summary>
        /// Sets and gets the ApmReptileColor property.
        /// </summary>
        public SolidColorBrush ApmReptileColor
        {
            get
            {
                // A new brush is built on every read from the stored channels; Color.FromRgb gives
                // it alpha 255.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b));
            }

            set
            {
                // Only red, green and blue are compared and stored, so a brush that differs just
                // in alpha counts as unchanged; a null brush throws when value.Color is read.
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.r == value.Color.R && NavigationViewModel.Instance.mixCircle.apm_reptile.g == value.Color.G && NavigationViewModel.Instance.mixCircle.apm_reptile.b == value.Color.B)
                {
                    return;
                }
                NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;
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
                return NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB;
            }

            // There is no equality check here, so assigning the same byte still bumps newTaskID.
            set
            {
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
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
            // Routes page loading through PageCmd with a string from StringTable.Decoder, so
            // PageCmd_Execute parses it like any other page command.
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
            // The parameter must be a string naming an MC_ApmReptilePageCmd member, matched
            // case-insensitively. Null, a non-string or an unknown name throws. A numeric string
            // parses even when it names no member, and then matches neither case.
            MC_ApmReptilePageCmd cmd = (MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmReptilePageCmd.OPEN:
                    {
                        //视图可能没有加载，打开时，触发定时器
                        if (tPage == null) { PageThreadInit(30); }

                        mre.Set();
                        // Records this effect as the current mode in the shared
                        // NavigationViewModel; the packet built below still uses its own constant
                        // in byte 3.
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_REPTILE;
                        newTaskID++;

                        this.IsEnabled = true;
                    }
                    break;
                case MC_ApmReptilePageCmd.CLOSE:
                    {
                        // CLOSE does not clear tPage; while it stays non-null, a later OPEN skips
                        // PageThreadInit and only sets mre again.
                        mre.Reset();

                        this.IsEnabled = false;
                    }
                    break;
            }
            return;
        }

        /// <summary>
        /// Builds one packet per call; nothing is written while conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0, 1 and 3 are fixed constants. Bytes 2, 6 and 7 are not written, so they
                // keep what that slot held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 9;
                // BitConverter.GetBytes(int) follows machine byte order. On little-endian
                // hardware, speed 300 (0x012C) puts 0x2C in byte 4 and 0x01 in byte 5, and the two
                // upper bytes are dropped.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = BitConverter.GetBytes(ApmReptileSpeed)[0];
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = BitConverter.GetBytes(ApmReptileSpeed)[1];
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each ApmReptileColor read builds a new brush, so R, G and B here come from three
                // separate reads of the stored channels.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;
                // Advances to the next slot and wraps at 512: slot 511 becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
