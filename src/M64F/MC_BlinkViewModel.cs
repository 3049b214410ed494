/*
 * Maps the speed, RGB colour and custom-colour flag stored in
 * NavigationViewModel.Instance.mixCircle.blink to bindable properties. Every getter reads the
 * shared object and every setter writes it, raising newTaskID after a change. The OPEN page
 * command initialises the page thread when tPage is null, sets mre, selects MC_MODE_CMD.BLINK as
 * MC_Mode and enables the page; CLOSE resets mre and disables it. Each PageThread_Proc call packs
 * the live values into the send buffer slot at writeAddr of the connected device and steps
 * writeAddr round a ring of 512.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// </summary>
    public class MC_BlinkViewModel : Helpers.ViewModelBase
    {
        #region Property  .    

        #region  member.    

        #region Singleton  .                          

        /// <summary>
        /// The one and only instance for this singleton class.
        /// </summary>
        private static MC_BlinkViewModel _Instance;

        /// <summary>
        /// Gets the one and only <see cref="MC_BlinkViewModel"/> instance.
        /// </summary>
        /// <returns>The only <see cref="MC_BlinkViewModel"/> instance.</returns>
        public static MC_BlinkViewModel Instance
        {
            // Built on first access and reused until the setter replaces it.
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_BlinkViewModel();
                }

                return _Instance;
            }

            set
            {
                _Instance = value;
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Sets and gets the BlinkSpeed property.
        /// </summary>
        public int BlinkSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.blink.speed1;
            }

            set
            {
                // Returns early for the same value, so newTaskID only counts real speed changes.
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 == value)
                {
                    return;
                }
                // In an unchecked context the ushort cast drops bits above the low 16: -1 is
                // stored as 65535.
                NavigationViewModel.Instance.mixCircle.blink.speed1 = (ushort)(value);
                newTaskID++;
            }
        }


        /// <summary>
        /// Sets and gets the BlinkColor property.
        /// </summary>
        public SolidColorBrush BlinkColor
        {
            get
            {
                // Each read creates a new opaque brush (alpha 255 from Color.FromRgb) from the
                // three stored bytes.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b));
            }

            set
            {
                // Alpha is neither compared nor kept; a null brush throws on value.Color.
                if (NavigationViewModel.Instance.mixCircle.blink.r == value.Color.R && NavigationViewModel.Instance.mixCircle.blink.g == value.Color.G && NavigationViewModel.Instance.mixCircle.blink.b == value.Color.B)
                {
                    return;
                }
                NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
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
                return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB;
            }

            // Always bumps newTaskID, even when the byte is unchanged.
            set
            {
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;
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
            // Page load is turned into a page command using a string from StringTable.Decoder, so
            // PageCmd_Execute handles it.
            PageCmd.Execute(StringTable.Decoder.Get(16800));
        }

        /// <summary>
        /// Get wether when will intercept current page command (PageCmd).
        /// </summary>
        /// <param name="parameter">As string.</param>
        /// <returns>Weather page_cmd will execute.</returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            // No command is refused here.
            return true;
        }

        /// <summary>
        /// Accept current page command (PageCmd) and process it.
        /// </summary>
        /// <param name="parameter">As string.</param>
        public override void PageCmd_Execute(object parameter)
        {
            // Names are matched ignoring case. An unknown name, or a null or non-string parameter,
            // throws. A numeric string that names no member parses but runs neither case.
            MC_BlinkPageCmd cmd = (MC_BlinkPageCmd)Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_BlinkPageCmd.OPEN:
                    {
                        //视图可能没有加载，打开时，触发定时器
                        if (tPage == null) { PageThreadInit(30); }

                        // OPEN sets mre and CLOSE resets it, so the pair toggles it for this page.
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;
                        // Counts the reopen as a change even though no property was set.
                        newTaskID++;

                        this.IsEnabled = true;
                    }
                    break;
                case MC_BlinkPageCmd.CLOSE:
                    {
                        // Only mre and IsEnabled change here; tPage is not cleared, so while it
                        // stays non-null the next OPEN skips PageThreadInit.
                        mre.Reset();

                        this.IsEnabled = false;
                    }
                    break;
            }
            return;
        }

        /// <summary>
        /// Writes nothing when conn_index is -1. All writes target the slot at the current
        /// writeAddr of that connection's send buffer.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Bytes 0, 1 and 3 are fixed for this effect. Bytes 2, 6 and 7 are not written and
                // keep their previous content.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 8;
                // On little-endian hardware, the low speed byte goes to byte 4 and the high one to
                // byte 5: speed 500 (0x01F4) gives 0xF4, 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = BitConverter.GetBytes(BlinkSpeed)[0];
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = BitConverter.GetBytes(BlinkSpeed)[1];
                // The flag goes in byte 8, then R, G and B in bytes 9 to 11, each from a fresh
                // BlinkColor brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                // The two steps wrap the index: 511 plus 1 is 512, and 512 modulo 512 is 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
