/*
 * Binds one speed value to NavigationViewModel.Instance.mixCircle.gradient and increments
 * newTaskID whenever it is changed. OPEN sets up the page thread on first use, sets mre, makes
 * MC_MODE_CMD.GRADIENT the current MC_Mode and enables the page; CLOSE resets mre and disables it.
 * PageThread_Proc writes the mode and speed into the send buffer slot at writeAddr of the
 * connected device, then advances writeAddr modulo 512.
 */
using System;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// </summary>
    public class MC_GradientViewModel : Helpers.ViewModelBase
    {
        #region Property  .    

        #region  member.    

        #region Singleton  .                          

        /// <summary>
        /// The one and only instance for this singleton class.
        /// </summary>
        private static MC_GradientViewModel _Instance;

        /// <summary>
        /// Gets the one and only <see cref="MC_GradientViewModel"/> instance.
        /// </summary>
        /// <returns>The only <see cref="MC_GradientViewModel"/> instance.</returns>
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_GradientViewModel();
                }

                return _Instance;
            }

            // Setting null makes the next read create a new instance.
            set
            {
                _Instance = value;
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Sets and gets the GradientSpeed property.
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.gradient.speed1;
            }

            set
            {
                // Equal speeds return early without bumping newTaskID.
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 == value)
                {
                    return;
                }
                // In an unchecked context, values above 65535 keep their low 16 bits, e.g. 65540
                // is stored as 4.
                NavigationViewModel.Instance.mixCircle.gradient.speed1 = (ushort)(value);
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
            // Page loading runs PageCmd with a string from StringTable.Decoder, so it is handled
            // by PageCmd_Execute.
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
            // Parses an MC_GradientPageCmd name case-insensitively; null, a non-string or an
            // unknown name throws.
            MC_GradientPageCmd cmd = (MC_GradientPageCmd)Enum.Parse(typeof(MC_GradientPageCmd),(string)parameter,true);
            switch (cmd)
            {
                case MC_GradientPageCmd.OPEN:
                    {
                        //视图可能没有加载，打开时，触发定时器
                        if (tPage == null) { PageThreadInit(30); }

                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                        // Bumped on every OPEN, even when the speed is unchanged.
                        newTaskID++;

                        this.IsEnabled = true;
                    }
                    break;
                case MC_GradientPageCmd.CLOSE:
                    {
                        // tPage is not cleared; while it stays non-null, a later OPEN only sets
                        // mre again.
                        mre.Reset();

                        this.IsEnabled = false;
                    }
                    break;
            }
            return;
        }

        /// <summary>
        /// Skips the write while conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Byte 3 is read from the shared MC_Mode at send time, and the cast keeps its low
                // 8 bits. It is MC_MODE_CMD.GRADIENT after OPEN, but any later change of MC_Mode
                // elsewhere changes what is sent here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MC_Mode;
                // On little-endian hardware, speed 300 (0x012C) puts 0x2C in byte 4 and 0x01 in
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = BitConverter.GetBytes(GradientSpeed)[0];
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = BitConverter.GetBytes(GradientSpeed)[1];
                // Bytes 0, 1 and 3 to 5 are the only ones set; after slot 511 the index wraps to
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
