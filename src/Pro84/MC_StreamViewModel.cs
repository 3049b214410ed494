/*
 * Keeps the stream speed in NavigationViewModel.Instance.mixCircle.stream and writes it to the
 * connected device's send buffer from the base class page thread. The StreamSpeed setter bumps
 * newTaskID when the value changes. PageCmd "OPEN", also run on Loaded, creates the page thread
 * once, sets mre and sets MC_Mode to STREAM; "CLOSE" resets mre. PageThread_Proc fills the row at
 * writeAddr and advances writeAddr modulo 512.
 */
using RenraDex.Keyboard.Pro84;
using Helpers;
using System;

namespace RenraDex.Keyboard.Pro84
{
    public class MC_StreamViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance: it is created on first read and can be replaced through the
        /// setter.
        /// </summary>
        private static MC_StreamViewModel mc;

        public static MC_StreamViewModel Instance
        {
            get { if (mc == null) mc = new MC_StreamViewModel(); return MC_StreamViewModel.mc; }
            set { MC_StreamViewModel.mc = value; }
        }

        /// <summary>
        /// Stored as ushort, so an int outside 0 to 65535 wraps. Only a changed value bumps
        /// newTaskID.
        /// </summary>
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.stream.speed1; }
            set { if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.stream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        
        public override void LoadedCmd_Execute(Object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "Close" maps to CLOSE. An unknown name throws
            // ArgumentException.
            MC_StreamPageCmd cmd = (MC_StreamPageCmd)Enum.Parse(typeof(MC_StreamPageCmd), (String)parameter, true);

            switch (cmd)
            {
                case MC_StreamPageCmd.OPEN:

                    // The thread is created once. Later OPENs reuse it and only set mre.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;

                    newTaskID++;
                    this.IsEnabled = true;


                    break;
                case MC_StreamPageCmd.CLOSE:
                    // tPage stays set, so reopening does not start another thread.
                    mre.Reset();

                    this.IsEnabled = false;
                    break;
            }

        }

        /// <summary>
        /// Writes nothing while conn_index is -1. The row gets byte 0 = 0x8, byte 1 = 11, byte 3 =
        /// 0x5 and the speed in bytes 4 and 5. The other bytes are not written.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 0] =(0x8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 3] = 0x5;
                // Low byte first: speed 65535 gives 255 in both byte 4 and byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 4] = (byte)(StreamSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // Advance only after the row is filled, then wrap at 512 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr %= 512;









            }
        }

    }
}
