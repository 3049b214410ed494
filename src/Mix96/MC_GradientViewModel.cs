/*
 * Edits the speed of one lighting effect, stored in
 * NavigationViewModel.Instance.mixCircle.gradient, and queues it for the active connection. OPEN,
 * issued when the page loads, calls PageThreadInit once, sets mre, sets MC_Mode to
 * MC_MODE_CMD.GRADIENT and enables the page. CLOSE resets mre and disables the page.
 * PageThread_Proc writes a row that takes its mode byte from MC_Mode.
 */
using System;

namespace RenraDex.Keyboard.Mix96
{
    public class MC_GradientViewModel : Helpers.ViewModelBase
    {
        private static MC_GradientViewModel _instance;

        /// <summary>
        /// Created on first read with no locking. A null set makes the next read create another
        /// instance.
        /// </summary>
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MC_GradientViewModel();
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// The ushort cast wraps out-of-range input, so 65536 becomes 0. newTaskID is incremented
        /// only on a change.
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

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(@"OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case. A non-string parameter or an unknown name throws.
            MC_GradientPageCmd myCmd = (MC_GradientPageCmd)Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true);
            switch (myCmd)
            {
                case MC_GradientPageCmd.OPEN:
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // PageThread_Proc reads this value back as its mode byte.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MC_GradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes nothing while conn_index is -1. Byte 3 is not a constant here: it is MC_Mode cast
        /// to byte at write time, so any other value assigned to MC_Mode is what gets sent.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MC_Mode;
                // Low byte first: a speed of 256 gives 0x00 at byte 4 and 0x01 at byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);
                // The index wraps modulo 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
