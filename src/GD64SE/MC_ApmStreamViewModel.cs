/*
 * Lets a page edit the speed stored in NavigationViewModel.Instance.mixCircle.apmStream and, while
 * the page is open, queues it into the connected device's send buffer. OPEN creates the page
 * thread on first use, sets mre, sets the shared MC_Mode to 0x02 and bumps newTaskID. CLOSE resets
 * mre and clears IsEnabled. PageThread_Proc writes fixed bytes, a column-3 value equal to MC_Mode
 * and the speed into the row at writeAddr, then moves writeAddr on.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64SE
{
    public class MC_ApmStreamViewModel : Helpers.ViewModelBase
    {
        private static MC_ApmStreamViewModel _Instance = null;
        /// <summary>
        /// Built lazily on first read. The setter can swap in another instance or null, and null
        /// causes a new one on the next read.
        /// </summary>
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_ApmStreamViewModel();
                return _Instance;
            }
            set { _Instance = value; }
        }

        #region Properties

        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apmStream.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    // The cast to ushort keeps only the low 16 bits: 65536 is stored as 0.
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (ushort)value;
                    // newTaskID moves only when the stored speed changes.
                    newTaskID++;
                }
            }
        }

        #endregion //Properties

        #region Method declaration
        public override void LoadedCmd_Execute(object parameter)
        {
            // OPEN is taken from PageThreadCmd by name and parsed as MC_ApmStreamPageCmd, so both
            // need a member of that name.
            PageCmd.Execute(PageThreadCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive, so "Close" also works. Unknown names throw, as does a parameter
            // that is not a string.
            MC_ApmStreamPageCmd e = (MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true);
            switch (e)
            {
                case MC_ApmStreamPageCmd.OPEN:
                    // The thread exists at most once. Later OPENs only set mre again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = 0x02;
                    newTaskID++;
                    IsEnabled = true; break;

                case MC_ApmStreamPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;  break;
            }
        }
        #endregion  //Method declaration

        #region Thread declaration

        public override void PageThread_Proc()
        {
            // Nothing is queued, and writeAddr stays put, while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x02;
                // Speed split low byte first: 1000 (0x03E8) puts 0xE8 in column 4 and 0x03 in
                // column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The ring holds 512 rows: after 511 the position returns to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion  //Thread declaration
    }
}
