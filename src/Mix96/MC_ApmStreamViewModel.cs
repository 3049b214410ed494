/*
 * Edits the speed of one lighting effect, held in
 * NavigationViewModel.Instance.mixCircle.apmStream, and queues it for the active connection.
 * Loading the page issues OPEN, which calls PageThreadInit once, sets mre, selects mode 0x02 and
 * enables the page. CLOSE resets mre and disables the page. PageThread_Proc writes one row into
 * the send buffer and advances its write index.
 */
using System;

namespace RenraDex.Keyboard.Mix96
{
    public class MC_ApmStreamViewModel : Helpers.ViewModelBase
    {
        private static MC_ApmStreamViewModel _instance;

        /// <summary>
        /// Created on first read with no locking. Setting null makes the next read create a new
        /// instance.
        /// </summary>
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MC_ApmStreamViewModel();
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// The ushort cast wraps out-of-range input, so 65536 is stored as 0. newTaskID is
        /// incremented only on a real change.
        /// </summary>
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apmStream.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(@"OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case. A non-string parameter fails the cast, and an unknown name
            // makes Enum.Parse throw.
            MC_ApmStreamPageCmd myCmd = (MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true);
            switch (myCmd)
            {
                case MC_ApmStreamPageCmd.OPEN:
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // This matches the constant that PageThread_Proc writes at byte 3.
                    NavigationViewModel.Instance.MC_Mode = 0x02;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MC_ApmStreamPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // While conn_index is -1, no row is written and writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x02;
                // Low byte first: a speed of 258 gives 0x02 at byte 4 and 0x01 at byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // The index wraps modulo 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
