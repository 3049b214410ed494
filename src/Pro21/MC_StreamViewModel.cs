/*
 * Exposes the stream speed kept in NavigationViewModel.Instance.mixCircle.stream as a bindable
 * property. PageCmd OPEN creates the page thread once, sets mre, selects STREAM as the current
 * MC_Mode and increments newTaskID. PageThread_Proc writes the speed as one row of the selected
 * device's circular send buffer.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Threading;

namespace RenraDex.Keyboard.Pro21
{
    public class MC_StreamViewModel : ViewModelBase
    {
        private static MC_StreamViewModel _instance;
        /// <summary>
        /// Lazily created shared instance. A set replaces it, and null forces a fresh one on the
        /// next read.
        /// </summary>
        public static MC_StreamViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_StreamViewModel();
                }
                return _instance;
            }

            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// The setter casts to UInt16, so -1 is stored as 65535, and it increments newTaskID only
        /// when the stored value actually changes.
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.stream.speed1;
            }
            set
            {
                if(NavigationViewModel.Instance.mixCircle.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.stream.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page issues OPEN through PageCmd as a numeric string.
            PageCmd.Execute(Convert.ToString((int)MC_StreamPageCmd.OPEN));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // A numeric string with no named member parses but matches no case, so the call does
            // nothing.
            MC_StreamPageCmd cmd = (MC_StreamPageCmd)Enum.Parse(typeof(MC_StreamPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_StreamPageCmd.OPEN:
                    // The page thread is created only on the first open.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // Close resets mre and disables the page; the thread, MC_Mode and speed are kept.
                case MC_StreamPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Column 3 is a fixed constant for this page rather than the shared MC_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Convert.ToByte((5));
                // Low byte first: 256 (0x0100) writes 0 at column 4 and 1 at column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // Advances the write row and wraps it at 512 (511 becomes 0).
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
