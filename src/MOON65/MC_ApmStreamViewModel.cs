/*
 * Backs the page for the apmStream entry of NavigationViewModel.Instance.mixCircle, whose only
 * setting here is a speed read and written straight through to that shared record. OPEN through
 * PageCmd sets up the page machinery once, sets mre, records APM_STREAM as MC_Mode and bumps
 * newTaskID; CLOSE resets mre. PageThread_Proc queues a packet holding the mode and speed in the
 * next slot of the connected device's 512-slot send ring.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.MOON65
{
    public class MC_ApmStreamViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created singleton field; assigning null through Instance makes the next get build
        /// a new one.
        /// </summary>
        private static MC_ApmStreamViewModel instance;
        public static MC_ApmStreamViewModel Instance { get => instance ?? (instance = new MC_ApmStreamViewModel()); set => instance = value; }

        /// <summary>
        /// Stored as UInt16, so an int outside 0..65535 is truncated (70000 becomes 4464) and,
        /// being compared before the cast, bumps newTaskID on every such set.
        /// </summary>
        public int StreamSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.apmStream.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // The OPEN value travels as a digit string, which Enum.Parse turns back into OPEN.
            PageCmd.Execute(((int)mc_apm_stream_page_cmd.OPEN).ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // A non-string parameter throws InvalidCastException and an unknown name
            // ArgumentException; a number matching no member does nothing.
            switch (Enum.Parse(typeof(mc_apm_stream_page_cmd), (string)parameter, true))
            {
                case mc_apm_stream_page_cmd.OPEN:
                    // Only the first OPEN calls PageThreadInit; later ones just set mre again,
                    // since CLOSE leaves tPage in place.
                    if (tPage is null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();

                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_STREAM;
                    newTaskID++;

                    IsEnabled = true;
                    break;

                case mc_apm_stream_page_cmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Skipped while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.APM_STREAM;
                // Low byte of the speed in byte 4, high byte in byte 5: 513 (0x0201) gives 0x01,
                // then 0x02. No colour bytes are written for this mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((StreamSpeed >> 8));
                // Wraps the slot index so the write after slot 511 lands in slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
