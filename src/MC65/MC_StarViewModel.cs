/*
 * Lets a page set the star effect's speed and queues it for the active connection. StarSpeed reads
 * and writes NavigationViewModel.Instance.mixCircle.star.speed1, and a change increments
 * newTaskID. OPEN, also issued on load, creates the page thread once, sets mre and selects star
 * mode. CLOSE resets mre. PageThread_Proc writes the mode and speed into one send-buffer row.
 */
using System;

namespace RenraDex.Keyboard.MC65
{
    public class MC_StarViewModel : Helpers.ViewModelBase
    {
        private static MC_StarViewModel _Instance = null;
        /// <summary>
        /// Lazy, unlocked singleton. Setting null makes the next get create a new instance.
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
        /// Stored as UInt16, so larger ints truncate: 65540 stores 4. Only a differing value is
        /// written and bumps newTaskID.
        /// </summary>
        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.star.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.star.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Opens the page through PageCmd, sharing the OPEN setup.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MC_StarPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // Parse ignores case. Unknown names throw ArgumentException, and a non-string
            // parameter throws on the cast.
            switch ((MC_StarPageCmd)Enum.Parse(typeof(MC_StarPageCmd), (string)parameter, true))
            {
                case MC_StarPageCmd.OPEN:
                    // The page thread is made only on the first OPEN.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STAR;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_StarPageCmd.CLOSE:
                    // Only mre and IsEnabled change. The thread and MC_Mode remain.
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
                // Only slots 0, 1, 3, 4 and 5 of the row are written. The rest keep their earlier
                // contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xb;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.STAR;
                // Low byte then high byte: 520 (0x0208) writes 0x08 to slot 4 and 0x02 to slot 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((StarSpeed) >> 8);
                // The modulo wraps writeAddr from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
