/*
 * Edits the star speed held in the shared mixCircle settings and queues it for the connected
 * device. StarSpeed reads and writes NavigationViewModel.Instance.mixCircle.star.speed1 directly,
 * so this class holds no copy. OPEN starts the page thread on first use, sets mre, records the
 * STAR mode and enables the page, and CLOSE resets mre and disables it. PageThread_Proc writes one
 * send-buffer row per call, with the speed split into two bytes.
 */
using RenraDex.Helpers;

namespace RenraDex.Keyboard.Mix64
{
    public class MC_StarViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created singleton that Instance returns or replaces.
        /// </summary>
        static MC_StarViewModel _Instance;
        public static MC_StarViewModel Instance
        {
            get { if (_Instance == null) _Instance = new MC_StarViewModel(); return _Instance; }
            set { _Instance = value; }
        }


        public int StarSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.star.speed1; }
            // The speed is exposed as an int but stored as a 16-bit value. Only a value that
            // differs from the stored one is written and bumps newTaskID.
            set { if (NavigationViewModel.Instance.mixCircle.star.speed1 != value) { NavigationViewModel.Instance.mixCircle.star.speed1 = (ushort)value; newTaskID++; } }
        }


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
            // Parsing ignores case, so "close" matches CLOSE. A string that names no member makes
            // Enum.Parse throw.
            MC_StarPageCmd cmd = (MC_StarPageCmd)System.Enum.Parse(typeof(MC_StarPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MC_StarPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so repeated OPENs reuse the
                    // same page thread.
                    if (tPage == null) PageThreadInit(30);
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

        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // This page writes 6 in column 3, where the normal-colour page writes 7 and the
                // stream page writes 5. Columns 0 and 1 match those pages.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 6;
                // The speed is split low byte first. A speed of 300 (0x012C) puts 44 in column 4
                // and 1 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);

                // The write position wraps at 512 rows, so the row after 511 is row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
