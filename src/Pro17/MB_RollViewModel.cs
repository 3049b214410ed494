/*
 * Edits the roll speed kept in NavigationViewModel.Instance.mixButtom.roll, and writes it as one
 * row into the send buffer of the current connection. RollSpeed has no backing field of its own;
 * it goes straight to the shared mixButtom state and advances newTaskID on a change. OPEN sets up
 * the page thread once, sets mre, selects MB_MODE_CMD.ROLL and advances newTaskID, while CLOSE
 * resets mre and disables the page. PageThread_Proc packs mixButtom.mode and the speed into the
 * row at writeAddr.
 */
namespace RenraDex.Keyboard.Pro17
{
    using System;

    public class MB_RollViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Lazily created. The setter may replace it, and null forces a fresh instance on the next
        /// read.
        /// </summary>
        public static MB_RollViewModel Instance
        {
            get
            {
                if (MB_RollViewModel._instance == null)
                {
                    MB_RollViewModel._instance = new MB_RollViewModel();
                }
                return MB_RollViewModel._instance;
            }
            set => MB_RollViewModel._instance = value;
        }

        public int RollSpeed
        {
            get => NavigationViewModel.Instance.mixButtom.roll.speed1;
            set
            {
                // The check uses the int before it is cast to ushort, so 65536 is stored as 0 and
                // -1 as 65535.
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Runs OPEN on load, which selects this mode and queues its row.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case here. A non-string parameter or an unknown name throws.
            switch ((MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (string)parameter, true))
            {
                case MB_RollPageCmd.OPEN:
                    // PageThreadInit runs once; a repeated OPEN only sets mre, reselects the mode
                    // and advances newTaskID.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROLL;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_RollPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no row is written and writeAddr is not advanced.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Column 2 is filled from mixButtom.mode, not from MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Low byte in column 3, high byte in column 4: a speed of 513 (0x0201) gives 1 and
                // 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)RollSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(RollSpeed >> 8);
                // writeAddr advances after all columns, so they share one row, and it wraps from
                // 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        private static MB_RollViewModel _instance;
    }
}
