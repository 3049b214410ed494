/*
 * Edits two 16-bit settings of one lighting mode, a speed and a count. They are stored in speed1
 * and speed2 of NavigationViewModel.Instance.mixButtom.star, so they outlast this page model. OPEN
 * creates the inherited page thread once, sets mre and selects the mode in MB_Mode; CLOSE resets
 * mre. While a device is connected, PageThread_Proc packs the mode and both values into the next
 * row of that device's 512-row send buffer and advances the write index.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Threading;

namespace RenraDex.Keyboard.SK61
{
    public class MB_StarViewModel : ViewModelBase
    {
        static private MB_StarViewModel _instance;
        /// <summary>
        /// Lazily created on first read and shared after that. The setter can replace it.
        /// </summary>
        static public MB_StarViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MB_StarViewModel();
                return _instance;
            }
            set => _instance = value;
        }

        /// <summary>
        /// Truncated to ushort on store, so 65536 becomes 0. Only a changed value is written and
        /// bumps newTaskID, and no change notification is raised.
        /// </summary>
        public int StarSpeed
        {
            get => NavigationViewModel.Instance.mixButtom.star.speed1;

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
        /// Kept in speed2 of the same record. Like StarSpeed, it is cast to ushort and written only
        /// when it changes.
        /// </summary>
        public int StarCnt
        {
            get => NavigationViewModel.Instance.mixButtom.star.speed2;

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
            // Matches the command name case-insensitively. An unknown name or a non-string
            // parameter throws.
            switch ((MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true))
            {
                case MB_StarPageCmd.OPEN:
                    // tPage is created on the first OPEN only. Later OPENs just set mre again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // Resets mre and disables the page, keeping the thread for the next OPEN.
                case MB_StarPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // Without a selected connection (conn_index -1), nothing is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Column 2 is taken from mixButtom.mode, not from MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Both values go low byte first. A speed of 300 = 0x012C puts 0x2C in column 3 and
                // 0x01 in column 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StarSpeed >> 8);
                // The count fills columns 5 and 6 the same way: 2 gives 0x02 and 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(StarCnt >> 8);
                // Advances the ring index and wraps it at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
