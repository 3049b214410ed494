/*
 * Keeps the star speed in NavigationViewModel.Instance.mixCircle.star and writes it to the
 * connected device's send buffer from the base class page thread. The StarSpeed setter bumps
 * newTaskID when the value changes. PageCmd "OPEN", also run on Loaded, creates the page thread
 * once, sets mre and sets MC_Mode to STAR; "CLOSE" resets mre. PageThread_Proc fills the row at
 * writeAddr and advances writeAddr modulo 512.
 */
using RenraDex.Keyboard.Pro84;
using Helpers;
using System;

namespace RenraDex.Keyboard.Pro84
{
    public class MC_StarViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance: it is created on first read and can be replaced through the
        /// setter.
        /// </summary>
        private static MC_StarViewModel mc;

        public static MC_StarViewModel Instance
        {
            get { if (mc == null) mc = new MC_StarViewModel(); return MC_StarViewModel.mc; }
            set { MC_StarViewModel.mc = value; }
        }

        /// <summary>
        /// Stored as ushort, so an int outside 0 to 65535 wraps. Only a changed value bumps
        /// newTaskID.
        /// </summary>
        public int StarSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.star.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.star.speed1 = (ushort)value;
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
            MC_StarPageCmd cmd = (MC_StarPageCmd)Enum.Parse(typeof(MC_StarPageCmd), (String)parameter, true);

            switch (cmd)
            {
                case MC_StarPageCmd.OPEN:

                    // The thread is created once. Later OPENs only set mre.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STAR;
                    newTaskID++;
                    this.IsEnabled = true;

                    break;
                case MC_StarPageCmd.CLOSE:
                    mre.Reset();

                    this.IsEnabled = false;
                    break;
            }

        }

        /// <summary>
        /// Writes nothing while conn_index is -1. The row gets byte 0 = 0x8, byte 1 = 11, byte 3 =
        /// 0x6 and the speed in bytes 4 and 5. Byte 2 and the bytes after 5 keep their earlier
        /// content.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 0] = (0x8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 3] = 0x6;
                // Low byte first: speed 513 gives byte 4 = 1 and byte 5 = 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 4] = (byte)(StarSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);

                // Advance only after the row is filled, then wrap so writeAddr stays in 0 to 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr %= 512;
            }
        }

    }
}
