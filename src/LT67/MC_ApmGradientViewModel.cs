/*
 * Exposes one effect's speed from NavigationViewModel.Instance.mixCircle.apmGradient and queues it
 * into the send buffer of the selected connection. The StreamSpeed setter writes into that shared
 * structure and raises the inherited newTaskID counter on change. OPEN starts the page thread
 * once, sets mre, sets MC_Mode to APM_GRADIENT and raises newTaskID. CLOSE resets mre and disables
 * the page. PageThread_Proc writes one row into the connection's 512-row send ring and advances
 * its write index.
 */
using System;

namespace RenraDex.Keyboard.LT67
{
    public class MC_ApmGradientViewModel : Helpers.ViewModelBase
    {
        private static MC_ApmGradientViewModel instance = null;

        public static MC_ApmGradientViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MC_ApmGradientViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// The ushort cast wraps values above 65535. newTaskID rises only when the value differs
        /// from the stored one.
        /// </summary>
        public int StreamSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.apmGradient.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (ushort)value;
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
            MC_ApmGradientPageCmd action = (MC_ApmGradientPageCmd)System.Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true);

            switch (action)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    {
                        // The page thread is created only on the first OPEN; later OPENs just set
                        // mre again.
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();

                        // Selects APM_GRADIENT in the shared MC_Mode before raising newTaskID.
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_GRADIENT;
                        newTaskID++;

                        IsEnabled = true;
                        break;
                    }
                case MC_ApmGradientPageCmd.CLOSE:
                    {
                        mre.Reset();

                        IsEnabled = false;
                        break;
                    }
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Writes fixed bytes to slots 0, 1 and 3 of the row at writeAddr. Slot 2 and the
                // slots above 5 are left as they were.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x01;
                // Low byte first: a StreamSpeed of 1000 (0x03E8) gives 0xE8 in slot 4 and 0x03 in
                // slot 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // Advance only after the row is filled; writeAddr wraps back to 0 after 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
