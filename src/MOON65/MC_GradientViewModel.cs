/*
 * Backs the page for the gradient entry of NavigationViewModel.Instance.mixCircle, exposing only
 * its speed, which is read and written straight through to that shared record. OPEN through
 * PageCmd prepares the page machinery once, sets mre, stores GRADIENT in MC_Mode and bumps
 * newTaskID; CLOSE resets mre. PageThread_Proc queues mode and speed in the next slot of the
 * connected device's 512-slot send ring, taking the mode byte from the shared MC_Mode.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.MOON65
{
    public class MC_GradientViewModel : ViewModelBase
    {
        /// <summary>
        /// Singleton field created on first access; a null assignment through Instance leads to a
        /// new instance next time.
        /// </summary>
        private static MC_GradientViewModel instance;
        public static MC_GradientViewModel Instance { get => instance ?? (instance = new MC_GradientViewModel()); set => instance = value; }

        /// <summary>
        /// Stored as UInt16, so larger ints wrap (70000 becomes 4464) and, compared before the
        /// cast, bump newTaskID on every such set.
        /// </summary>
        public int GradientSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.gradient.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // OPEN travels as a digit string that Enum.Parse maps back to OPEN.
            PageCmd.Execute(((int)mc_gradient_page_cmd.OPEN).ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Non-string parameters throw InvalidCastException, unknown names ArgumentException;
            // unmatched numbers do nothing.
            switch (Enum.Parse(typeof(mc_gradient_page_cmd), (string)parameter, true))
            {
                case mc_gradient_page_cmd.OPEN:
                    // Only the first OPEN calls PageThreadInit, since CLOSE leaves tPage set.
                    if (tPage is null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();

                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                    newTaskID++;

                    IsEnabled = true;
                    break;

                case mc_gradient_page_cmd.CLOSE:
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
                // The mode byte comes from the shared MC_Mode rather than a fixed GRADIENT, so it
                // carries whatever mode was last stored there; right after this page's OPEN that
                // is GRADIENT.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MC_Mode;
                // Speed low byte in byte 4, high byte in byte 5: 258 (0x0102) writes 0x02, then
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((GradientSpeed >> 8));


                // Advances and wraps the slot index, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
