/*
 * Exposes the speed of the APM_STREAM mixed-circle mode and, while its page is open, writes it
 * into a row of the connected device's send buffer. The speed is read from and written to
 * NavigationViewModel.Instance.mixCircle.apmStream, which this object does not own. OPEN starts
 * the page thread once, sets mre, selects APM_STREAM as MC_Mode, bumps newTaskID and enables the
 * page; CLOSE resets mre and disables it. Each PageThread_Proc call fills one row and advances the
 * ring index.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Pro96
{
    public class MC_ApmStreamViewModel : ViewModelBase
    {
        static MC_ApmStreamViewModel vm;
        /// <summary>
        /// Built on first access; the setter can swap in another instance or null, and null causes
        /// a rebuild on the next read.
        /// </summary>
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (vm == null)
                {
                    vm = new MC_ApmStreamViewModel();
                }
                return vm;
            }
            set => vm = value;
        }

        public int StreamSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.apmStream.speed1;
            set
            {
                // Setting the same number again leaves newTaskID alone. The ushort cast wraps
                // larger values; for example, 65537 becomes 1.
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #region Cmd
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("open");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse: the "open" from LoadedCmd_Execute matches OPEN. A name that
            // matches no member throws.
            MC_ApmStreamPageCmd cmd = (MC_ApmStreamPageCmd)System.Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmStreamPageCmd.OPEN:
                    {
                        if (tPage == null)
                        {
                            // The thread is created only while tPage is null, so the first OPEN
                            // creates it and later ones only set mre.
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_STREAM;
                        newTaskID++;

                        this.IsEnabled = true;

                    }
                    break;
                case MC_ApmStreamPageCmd.CLOSE:
                    {
                        mre.Reset();
                        this.IsEnabled = false;
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no device is selected, and no row is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x02;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.StreamSpeed;
                // The high byte follows the low byte. For example, 520 (0x0208) gives 0x08 in
                // column 4 and 0x02 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Keeps the write index within 0 to 511; incrementing from 511 yields 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
