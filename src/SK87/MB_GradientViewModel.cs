/*
 * Keeps the gradient lighting speed of the mix-button lighting and queues it as a row for the
 * connected device. GradientSpeed reads and writes the shared
 * NavigationViewModel.Instance.mixButtom.gradient record and bumps newTaskID on a real change.
 * Opening the page selects gradient mode, and PageThread_Proc writes mode and speed into the next
 * slot of the send ring.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.SK87
{
    public class MB_GradientViewModel : ViewModelBase
    {
        static MB_GradientViewModel _instance;

        /// <summary>
        /// Lazily creates the single instance on first read. The setter may replace or clear it.
        /// </summary>
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_GradientViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Exposed as int for binding but stored in speed1, which the setter narrows to UInt16.
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.gradient.speed1;
            }
            set
            {

                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    // The cast keeps the low 16 bits, so 65537 would be stored as 1.
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Runs OPEN on load, which selects this mode and queues its row.
            PageCmd.Execute(MB_GradientPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse. An unknown name throws ArgumentException, and a parameter
            // that is not a string fails the cast.
            MB_GradientPageCmd c = (MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true);
            switch (c)
            {
                case MB_GradientPageCmd.OPEN:
                    // The page thread is created only once. Reopening just sets mre again and
                    // reselects gradient mode.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // Reverses OPEN's mre.Set and disables the page, leaving MB_Mode unchanged.
                case MB_GradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // No row is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Column 2 takes the stored mixButtom.mode. Only columns 0 to 4 of the slot are
                // written, so the rest keep that slot's previous bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;//MB_Mode
                // Speed goes out low byte first. For example, 300 (0x012C) gives 0x2C in column 3
                // and 0x01 in column 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(GradientSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(GradientSpeed >> 8);
                // The slot is advanced after the row is filled and wraps over 512 slots, so 511
                // becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }
        }
    }
}
