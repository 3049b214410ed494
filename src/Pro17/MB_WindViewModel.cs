/*
 * Edits the wind speed kept in NavigationViewModel.Instance.mixButtom.wind, and writes it as one
 * row into the current connection's send buffer. WindSpeed reads and writes the shared state
 * directly and advances newTaskID on a change. OPEN sets up the page thread once, sets mre,
 * selects MB_MODE_CMD.WIND and advances newTaskID, while CLOSE resets mre and disables the page.
 * PageThread_Proc writes the fixed header bytes, mixButtom.mode and the speed into the row at
 * writeAddr.
 */
namespace RenraDex.Keyboard.Pro17
{
    using System;

    public class MB_WindViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Lazily built. Assigning null makes the next read create a fresh instance.
        /// </summary>
        public static MB_WindViewModel Instance
        {
            get
            {
                if (MB_WindViewModel._instance == null)
                {
                    MB_WindViewModel._instance = new MB_WindViewModel();
                }
                return MB_WindViewModel._instance;
            }
            set => MB_WindViewModel._instance = value;
        }

        public int WindSpeed
        {
            get => NavigationViewModel.Instance.mixButtom.wind.speed1;
            set
            {
                // Checked as int before the ushort cast, so -1 becomes 65535 and 65536 becomes 0.
                if (NavigationViewModel.Instance.mixButtom.wind.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wind.speed1 = (ushort)value;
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
            // Parsing ignores case. A non-string parameter or an unlisted name throws.
            switch ((MB_WindPageCmd)Enum.Parse(typeof(MB_WindPageCmd), (string)parameter, true))
            {
                case MB_WindPageCmd.OPEN:
                    // PageThreadInit is reached only on the first OPEN, while tPage is still null.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WIND;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_WindPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 skips the write and leaves writeAddr unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Column 2 takes mixButtom.mode, not MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Low byte first: a speed of 258 (0x0102) gives 2 in column 3 and 1 in column 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)WindSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(WindSpeed >> 8);
                // writeAddr is advanced after every column is set, and wraps from 511 to 0 to stay
                // within 512 rows.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        private static MB_WindViewModel _instance;
    }
}
