/*
 * Lets a page set the stream effect's speed and queues it for the active connection. StreamSpeed
 * is backed directly by NavigationViewModel.Instance.mixCircle.stream.speed1, and a change
 * increments newTaskID. OPEN, also run on load, creates the page thread once, sets mre and selects
 * stream mode. CLOSE resets mre. PageThread_Proc writes mode and speed into one send-buffer row.
 */
using System;

namespace RenraDex.Keyboard.MC65
{
    public class MC_StreamViewModel : Helpers.ViewModelBase
    {
        private static MC_StreamViewModel _Instance = null;
        /// <summary>
        /// Created on first get with no lock. A null assignment leads to a new instance on the next
        /// get.
        /// </summary>
        public static MC_StreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_StreamViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        /// <summary>
        /// The int is cast to UInt16, so 70000 stores 4464. An unchanged value is neither written
        /// nor counted in newTaskID.
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.stream.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.stream.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Loading the page issues OPEN, so it runs the same setup as an explicit open.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MC_StreamPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse. Any other name throws ArgumentException, and a non-string
            // parameter fails the cast.
            switch ((MC_StreamPageCmd)Enum.Parse(typeof(MC_StreamPageCmd), (string)parameter, true))
            {
                case MC_StreamPageCmd.OPEN:
                    // A later OPEN reuses the existing page thread and only sets mre again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_StreamPageCmd.CLOSE:
                    // CLOSE keeps the thread and MC_Mode unchanged.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // conn_index of -1 means no device, so nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Writes slots 0, 1, 3, 4 and 5 at writeAddr. The other slots keep what the row
                // held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xb;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.STREAM;
                // Speed is split low byte first: 258 (0x0102) gives 0x02 in slot 4 and 0x01 in
                // slot 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((StreamSpeed) >> 8);
                // Advance the row and wrap at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
