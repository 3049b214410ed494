/*
 * Keeps the gradient speed in NavigationViewModel.Instance.mixCircle.gradient and writes it to the
 * connected device's send buffer from the base class page thread. The GradientSpeed setter bumps
 * newTaskID when the value changes. PageCmd "OPEN", also run on Loaded, starts the page thread
 * once, sets mre and sets MC_Mode to GRADIENT; "CLOSE" resets mre. PageThread_Proc fills the row
 * at writeAddr and then advances writeAddr modulo 512.
 */
using RenraDex.Keyboard.Pro84;
using Helpers;
using System;

namespace RenraDex.Keyboard.Pro84
{
    public class MC_GradientViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance: it is created on first read and can be replaced through the
        /// setter.
        /// </summary>
        private static MC_GradientViewModel mc;

        public static MC_GradientViewModel Instance
        {
            get { if (mc == null) mc = new MC_GradientViewModel(); return MC_GradientViewModel.mc; }
            set { MC_GradientViewModel.mc = value; }
        }
        
        /// <summary>
        /// Stored as ushort, so an int outside 0 to 65535 wraps. Only a changed value bumps
        /// newTaskID.
        /// </summary>
        public int GradientSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.gradient.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (ushort)value;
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
            // The parse ignores case, so "Close" matches CLOSE. An unknown name throws
            // ArgumentException, and a non-string parameter throws InvalidCastException.
            MC_GradientPageCmd cmd = (MC_GradientPageCmd)Enum.Parse(typeof(MC_GradientPageCmd), (String)parameter, true);

            switch (cmd)
            {
                case MC_GradientPageCmd.OPEN:

                    // The page thread is created only once. Repeated OPENs only set mre again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                    newTaskID++;
                    this.IsEnabled = true;

                    break;
                case MC_GradientPageCmd.CLOSE:
                    // tPage stays set, so reopening the page does not create a second thread.
                    mre.Reset();

                    this.IsEnabled = false;
                    break;
            }

        }

        /// <summary>
        /// Writes nothing while conn_index is -1. Byte 3 takes the current MC_Mode instead of a
        /// constant, so it carries whatever mode the shared model holds at write time; OPEN sets
        /// that mode to GRADIENT. Bytes 2 and those after 5 are not written.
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
                    .sendBuf.writeAddr, 3] = (byte)(NavigationViewModel.Instance.MC_Mode);
                // The speed goes low byte first: 1000 gives byte 4 = 232 and byte 5 = 3.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 4] = (byte)(GradientSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);

                // Advance only after the row is filled, then wrap so writeAddr stays in 0 to 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr %= 512;
            }
        }
    }
}
