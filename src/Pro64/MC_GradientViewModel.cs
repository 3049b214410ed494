/*
 * Holds the gradient-mode speed for the mix-circle lighting and queues it to the device.
 * GradientSpeed lives in NavigationViewModel.Instance.mixCircle.gradient, and the OPEN/CLOSE
 * commands and the page thread follow the same pattern as the other mix-circle pages. Unlike its
 * siblings, the record it writes takes its mode byte from the shared MC_Mode rather than from a
 * literal.
 */
namespace RenraDex.Keyboard.Pro64
{
    using RenraDex.Helpers;
    using System;

    public class MC_GradientViewModel : ViewModelBase
    {
        private static MC_GradientViewModel instance;

        /// <summary>
        /// The int is cast to ushort on store, so 65536 becomes 0. newTaskID is bumped only when
        /// the stored value differs from the one passed in.
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.gradient.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (ushort) value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Lazily created shared instance; assigning null makes the next get create a new one.
        /// </summary>
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_GradientViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            base.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "close" and "CLOSE" both work; a non-string parameter
            // throws InvalidCastException.
            switch (((MC_GradientPageCmd) Enum.Parse(typeof(MC_GradientPageCmd), (string) parameter, true)))
            {
                case MC_GradientPageCmd.OPEN:
                    if (base.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    base.mre.Set();
                    // MC_Mode is shared by every mix-circle page, and PageThread_Proc reads it
                    // back for byte 3.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;

                case MC_GradientPageCmd.CLOSE:
                    base.mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Byte 3 is whatever MC_Mode holds when this row is written. If another page has
                // since set its own mode, that value is sent with the gradient speed.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte) NavigationViewModel.Instance.MC_Mode;
                // Speed goes low byte first: 513 (0x0201) gives byte 4 = 1 and byte 5 = 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte) this.GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte) (this.GradientSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The wrap at 0x200 keeps writeAddr in 0..511, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 0x200;
            }
        }
    }
}
