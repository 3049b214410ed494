/*
 * Keeps the speed for the mix circle's STREAM mode and queues it for the connected device.
 * StreamSpeed reads and writes the shared mixCircle.stream.speed1 field. OPEN calls PageThreadInit
 * once, calls mre.Set and sets MC_Mode to STREAM; CLOSE calls mre.Reset. PageThread_Proc writes a
 * header and the speed into the next row of the send ring.
 */
using System;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.Mon65
{
    public class MC_StreamViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazy singleton: it is created on the first read of Instance and can be replaced through
        /// the setter.
        /// </summary>
        private static MC_StreamViewModel instance = null;
        public static MC_StreamViewModel Instance
        {
            get { if (instance == null) { instance = new MC_StreamViewModel(); } return MC_StreamViewModel.instance; }
            set { MC_StreamViewModel.instance = value; }
        }

        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.stream.speed1; }
            set
            {
                // The comparison uses the uncast int, while the stored value is cast to ushort, so
                // values above 65535 wrap, e.g. 65537 stores 1. Only a differing value bumps
                // newTaskID.
                if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.stream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }


        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case; an unknown string throws.
            MC_StreamPageCmd command = (MC_StreamPageCmd)Enum.Parse(typeof(MC_StreamPageCmd), (string)parameter, true);
            switch (command)
            {
                case MC_StreamPageCmd.OPEN:
                    {
                        // The thread is initialised only on the first OPEN; later opens only call
                        // mre.Set.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        this.mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MC_StreamPageCmd.CLOSE:
                    {
                        // tPage survives CLOSE, so reopening reuses it.
                        this.mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1. Otherwise the header's third byte is 0x06,
            // which tells this mode apart from the star page's 0x07.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x06;
                // The speed is written low byte first: 1000 (0x03E8) goes out as 0xE8 in slot 3
                // and 0x03 in slot 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed >> 8);
                // The ring index wraps at 512, so a write at row 511 is followed by one at row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
