/*
 * Holds the star-mode speed for the mix-circle lighting and queues it to the device. StarSpeed
 * lives in NavigationViewModel.Instance.mixCircle.star, and a change bumps newTaskID. OPEN creates
 * the page thread once, sets mre and selects the star mode, while CLOSE resets mre.
 * PageThread_Proc writes one fixed-layout row per call into the selected connection's send buffer.
 */
namespace RenraDex.Keyboard.Pro64
{
    using RenraDex.Helpers;
    using System;

    public class MC_StarViewModel : ViewModelBase
    {
        private static MC_StarViewModel instance;

        /// <summary>
        /// The setter truncates to ushort, so 65537 is stored as 1. Setting the same value again
        /// leaves newTaskID alone.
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
                    NavigationViewModel.Instance.mixCircle.star.speed1 = (ushort) value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Created on first use and shared; the setter allows replacing it, and null causes a new
        /// instance on the next get.
        /// </summary>
        public static MC_StarViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_StarViewModel();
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
            // The parameter must be a string naming a MC_StarPageCmd member, matched ignoring
            // case; other input throws before any case runs.
            switch (((MC_StarPageCmd) Enum.Parse(typeof(MC_StarPageCmd), (string) parameter, true)))
            {
                case MC_StarPageCmd.OPEN:
                    // The thread is started only once; each OPEN after that just sets mre again.
                    if (base.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    base.mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STAR;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;

                case MC_StarPageCmd.CLOSE:
                    // No settings are cleared here, so reopening keeps the last speed.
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
                // Byte 3 is the literal 6, and bytes 4–5 hold the speed with the low byte first,
                // so 1000 (0x03E8) gives 0xE8 and 0x03. Bytes 2 and 6 onward are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 6;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte) this.StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte) (this.StarSpeed >> 8);
                // writeAddr moves one row and wraps at 0x200 (512), so row 511 is followed by row
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 0x200;
            }
        }
    }
}
