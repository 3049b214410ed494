/*
 * Binds a single speed value to NavigationViewModel.Instance.mixCircle.apmStream, reading and
 * writing it through on every access and incrementing newTaskID when it really changes. OPEN
 * prepares the page thread on first use, sets mre, switches MC_Mode to MC_MODE_CMD.APM_STREAM and
 * enables the page; CLOSE resets mre and disables it. PageThread_Proc writes a short packet with
 * that speed into the current device's send ring and advances its write index modulo 512.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// </summary>
    public class MC_ApmStreamViewModel : Helpers.ViewModelBase
    {
        #region Property  .    

        #region  member.    

        #region Singleton  .                          

        /// <summary>
        /// The one and only instance for this singleton class.
        /// </summary>
        private static MC_ApmStreamViewModel _Instance;

        /// <summary>
        /// Gets the one and only <see cref="MC_ApmStreamViewModel"/> instance.
        /// </summary>
        /// <returns>The only <see cref="MC_ApmStreamViewModel"/> instance.</returns>
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_ApmStreamViewModel();
                }

                return _Instance;
            }

            // The setter can swap in another instance, or null so that the next read creates one.
            set
            {
                _Instance = value;
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Sets and gets the StreamSpeed property.
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apmStream.speed1;
            }

            set
            {
                // Unchanged values return before newTaskID is touched.
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 == value)
                {
                    return;
                }
                // Values outside 0 to 65535 keep only their low 16 bits in an unchecked context,
                // so 65536 is stored as 0.
                NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (ushort)(value);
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
            // Loading the page sends a StringTable.Decoder string through PageCmd, reaching
            // PageCmd_Execute by the same route as other page commands.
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
            // Matches MC_ApmStreamPageCmd names case-insensitively; a null or non-string parameter
            // or an unknown name throws.
            MC_ApmStreamPageCmd cmd = (MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmStreamPageCmd.OPEN:
                    {
                        //视图可能没有加载，打开时，触发定时器
                        if (tPage == null) { PageThreadInit(30); }

                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_STREAM;
                        // Bumped on every OPEN, even if the speed did not change.
                        newTaskID++;

                        this.IsEnabled = true;
                    }
                    break;
                case MC_ApmStreamPageCmd.CLOSE:
                    {
                        // tPage is not cleared here; while it stays non-null, reopening does not
                        // call PageThreadInit again.
                        mre.Reset();

                        this.IsEnabled = false;
                    }
                    break;
            }
            return;
        }

        public override void PageThread_Proc()
        {
            // Skipped while conn_index is -1; otherwise the packet goes into the slot at
            // writeAddr.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Byte 3 is this effect's fixed constant. Only bytes 0, 1, 3, 4 and 5 are written;
                // the rest of the slot keeps its earlier content.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 2;
                // On a little-endian machine, byte 4 takes the low byte and byte 5 the high byte
                // of the speed, e.g. 258 gives 2 then 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = BitConverter.GetBytes(StreamSpeed)[0];
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = BitConverter.GetBytes(StreamSpeed)[1];
                // Incrementing and then taking the modulo keeps writeAddr in 0 to 511, wrapping
                // 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
