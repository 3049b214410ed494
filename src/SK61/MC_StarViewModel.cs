/*
 * Holds one mode's speed in NavigationViewModel.Instance.mixCircle.star and bumps newTaskID when
 * it changes. OPEN creates the page thread once, sets mre and makes MC_Mode STAR, and CLOSE resets
 * mre. The thread writes a fixed header, the mode constant 6 and the speed into the connected
 * device's send buffer at writeAddr, then moves writeAddr on around 512 rows.
 */
using System;

namespace RenraDex.Keyboard.SK61
{
    public class MC_StarViewModel : Helpers.ViewModelBase
    {
        private static MC_StarViewModel _Instance;
        /// <summary>
        /// Lazy on first read, and replaceable. Null makes the next read create a new one.
        /// </summary>
        public static MC_StarViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_StarViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Stored as a ushort, so 65537 wraps to 1. An unchanged value returns before newTaskID is
        /// bumped.
        /// </summary>
        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.star.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.star.speed1 == value)
                    return;
                NavigationViewModel.Instance.mixCircle.star.speed1 = (ushort)value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Forwards the vr.tr command text through PageCmd to the parser below.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(vr.tr("16800"));
            return;
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing is case-insensitive. Null, non-string or unknown text throws, and other
            // members fall through.
            MC_StarPageCmd cmd = (MC_StarPageCmd)Enum.Parse(typeof(MC_StarPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_StarPageCmd.OPEN:
                    // Only the first OPEN builds the thread, because CLOSE never clears tPage.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STAR;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_StarPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Skipped while conn_index is -1. Otherwise it writes 8 and 11 at offsets 0 and 1, 6 at
        /// offset 3 and the speed at 4 and 5.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 6;
                // Low byte first: 513 (0x0201) writes 1 at offset 4 and 2 at offset 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);

                // The modulo turns row 511 plus 1 into row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512;
            }
        }

    }
}
