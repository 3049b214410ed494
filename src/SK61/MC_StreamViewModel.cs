/*
 * Holds one mode's speed in NavigationViewModel.Instance.mixCircle.stream and bumps newTaskID when
 * it changes. OPEN creates the page thread once, sets mre and makes MC_Mode STREAM, and CLOSE
 * resets mre. While connected, the thread writes a fixed header, the mode constant 5 and the speed
 * into the device's send buffer at writeAddr, then advances writeAddr modulo 512.
 */
using System;

namespace RenraDex.Keyboard.SK61
{
    public class MC_StreamViewModel : Helpers.ViewModelBase
    {
        private static MC_StreamViewModel _Instance;
        /// <summary>
        /// Built on first read. Assigning null makes the next read create a new one.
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
        /// Stored as a ushort, so -2 wraps to 65534. The same value returns early, leaving
        /// newTaskID alone.
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.stream.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.stream.speed1 == value)
                    return;
                NavigationViewModel.Instance.mixCircle.stream.speed1 = (ushort)value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Passes the vr.tr command text through PageCmd to the parser below.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(vr.tr("16800"));
            return;
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Ignores case. Null, non-string or unmatched text throws, and members besides OPEN
            // and CLOSE fall through.
            MC_StreamPageCmd cmd = (MC_StreamPageCmd)Enum.Parse(typeof(MC_StreamPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_StreamPageCmd.OPEN:
                    // Thread creation happens only once, since CLOSE keeps tPage.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_StreamPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Does nothing while conn_index is -1. Otherwise it writes 8 and 11 at offsets 0 and 1, 5
        /// at offset 3 and the speed at 4 and 5.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 5;
                // Low byte first: 256 (0x0100) writes 0 at offset 4 and 1 at offset 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                // Wraps at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512;
            }
        }

    }
}
