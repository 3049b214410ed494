/*
 * Holds one mode's speed in NavigationViewModel.Instance.mixCircle.gradient and bumps newTaskID
 * when it changes. OPEN starts the page thread once, sets mre and makes MC_Mode GRADIENT, and
 * CLOSE resets mre. The thread writes the mode byte and the speed into the connected device's
 * 512-row send ring. Unlike the breath, normally, star and stream pages, this page takes its mode
 * byte from MC_Mode rather than from a constant.
 */
using System;

namespace RenraDex.Keyboard.SK61
{
    public class MC_GradientViewModel : Helpers.ViewModelBase
    {
        private static MC_GradientViewModel _Instance;
        /// <summary>
        /// Lazy on first read. Setting it to null makes the next read create a new instance.
        /// </summary>
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_GradientViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// The ushort cast wraps, so 65536 is stored as 0. Equal values return before newTaskID
        /// moves.
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.gradient.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 == value)
                    return;
                NavigationViewModel.Instance.mixCircle.gradient.speed1 = (ushort)value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Sends the vr.tr command text through PageCmd into the parser below.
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
            // Case-insensitive parsing. Null, non-string or unknown text throws, and other members
            // fall through.
            MC_GradientPageCmd cmd = (MC_GradientPageCmd)Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_GradientPageCmd.OPEN:
                    // Only the first OPEN creates the thread. CLOSE keeps tPage, so later OPENs
                    // just set mre.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_GradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Skipped while conn_index is -1. Otherwise it writes 8 and 11 at offsets 0 and 1, then
        /// the mode byte and speed, into the row at writeAddr.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Takes whatever MC_Mode holds when the thread runs, truncated to a byte. After
                // OPEN that value is MC_MODE_CMD.GRADIENT.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MC_Mode;
                // Low byte first: a speed of 1000 (0x03E8) writes 232 at offset 4 and 3 at offset
                // 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);

                // The modulo makes 511 plus 1 become row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512;
            }
        }
    }
}
