/*
 * Binds the GD64S star lighting page to the two ushort values in
 * NavigationViewModel.Instance.mixButtom.star and queues them for the connected device. StarSpeed
 * maps to speed1 and StarCnt to speed2. Each setter writes the shared field and bumps newTaskID
 * only on a real change. OPEN, directly or from LoadedCmd, creates the page thread once, sets mre,
 * sets MB_Mode to STAR and enables the page; CLOSE resets mre and disables it. PageThread_Proc
 * writes both values into one row of the send ring.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.GD64S
{
    public class MB_StarViewModel : ViewModelBase
    {
        private static MB_StarViewModel _Instance;
        public static MB_StarViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_StarViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }

        /// <summary>
        /// The cast to ushort truncates out-of-range ints: 70000 becomes 4464. Because the
        /// comparison is done on the int, such a value always counts as changed.
        /// </summary>
        public int StarSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.star.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Stored in speed2, not in a field of its own. Like StarSpeed, it is cast to ushort, so -1
        /// is stored as 65535.
        /// </summary>
        public int StarCnt
        {
            get { return NavigationViewModel.Instance.mixButtom.star.speed2; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (ushort)value;
                    newTaskID++;
                }
            }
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
            // The string parameter is parsed ignoring case. An unknown name or a non-string
            // parameter throws.
            switch ((MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true))
            {
                case MB_StarPageCmd.OPEN:
                    // Only the first OPEN creates the thread; afterwards tPage is set and OPEN
                    // only signals mre.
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
            // With conn_index at -1, no row is written and writeAddr stays unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Offsets 0 and 1 carry the fixed bytes 0x08 and 5, and offset 2 the shared
                // mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Both values go out low byte first: a speed of 300 gives 44 at offset 3 and 1 at
                // offset 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(StarSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StarSpeed >> 8);
                // A count of 258 gives 2 at offset 5 and 1 at offset 6.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarCnt);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(StarCnt >> 8);
                // After the increment, writeAddr wraps from 512 to 0, keeping it a valid row of
                // the 512-row ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
