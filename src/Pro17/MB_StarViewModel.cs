/*
 * Edits the star speed and star count kept in NavigationViewModel.Instance.mixButtom.star as
 * speed1 and speed2. It writes both, with mixButtom.mode, as one row into the current connection's
 * send buffer. Both properties read and write the shared state directly and advance newTaskID only
 * on a change. OPEN sets up the page thread once, sets mre, selects MB_MODE_CMD.STAR and advances
 * newTaskID, while CLOSE only resets mre and clears IsEnabled. PageThread_Proc fills columns 0 to
 * 6 of the row at writeAddr and then advances it.
 */
namespace RenraDex.Keyboard.Pro17
{
    using System;

    public class MB_StarViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Made on first read. Assigning null makes the next read build a new one.
        /// </summary>
        public static MB_StarViewModel Instance
        {
            get
            {
                if (MB_StarViewModel._instance == null)
                {
                    MB_StarViewModel._instance = new MB_StarViewModel();
                }
                return MB_StarViewModel._instance;
            }
            set => MB_StarViewModel._instance = value;
        }

        public int StarSpeed
        {
            get => NavigationViewModel.Instance.mixButtom.star.speed1;
            set
            {
                // The int is compared before the ushort cast, so out-of-range values are cut to 16
                // bits: 70000 is stored as 4464.
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Kept in speed2 of mixButtom.star, next to StarSpeed in speed1, and packed into columns 5
        /// and 6.
        /// </summary>
        public int StarCnt
        {
            get => NavigationViewModel.Instance.mixButtom.star.speed2;
            set
            {
                // Same 16-bit truncation as StarSpeed; -1 is stored as 65535.
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (ushort)value;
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
            // Case is ignored. A non-string parameter or a name not in MB_StarPageCmd throws.
            switch ((MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true))
            {
                case MB_StarPageCmd.OPEN:
                    // The page thread is set up only by the first OPEN; later ones just set mre
                    // again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_StarPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With no connection (conn_index -1) nothing is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Column 2 carries mixButtom.mode, not MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Each 16-bit value goes low byte first: a speed of 300 (0x012C) gives 44 then 1,
                // and a count of 5 gives 5 then 0 in columns 5 and 6.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StarSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(StarCnt >> 8);
                // Advancing only after the last column keeps all seven in one row, and the modulo
                // wraps 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        private static MB_StarViewModel _instance;
    }
}
