/*
 * Binds the gradient speed stored in NavigationViewModel.Instance.mixCircle.gradient and sends it
 * to the device. The setter writes through and increments newTaskID only on a real change. Loading
 * runs OPEN, which creates the page thread once, sets mre and sets MC_Mode to GRADIENT. CLOSE
 * resets mre. PageThread_Proc writes one row of the active connection's send buffer, taking the
 * mode byte from the shared MC_Mode rather than from a fixed value.
 */
using System;
using System.Windows;

using RenraDex.Keyboard;
using RenraDex.Keyboard.ID68;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.ID68
{
    public class MC_GradientViewModel : ViewModelBase
    {
        /// <summary>
        /// Singleton field, null until Instance is first read.
        /// </summary>
        private static MC_GradientViewModel _instance;

        /// <summary>
        /// Constructed on first get with no locking. The setter can replace it, and null leads to a
        /// new instance on the next get.
        /// </summary>
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MC_GradientViewModel();
                return _instance;
            }
            set => _instance = value;
        }

        /// <summary>
        /// Stored as a ushort, so the int is truncated on write: 65540 becomes 4.
        /// </summary>
        public int GradientSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.gradient.speed1;
            set
            {
                // An equal value leaves the entry and newTaskID unchanged.
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (ushort)(value);
                    newTaskID = ++newTaskID;
                }
            }
        }

        #region loadedCmd

        /// <summary>
        /// Opens on load.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends OPEN as its numeric string, which PageCmd_Execute's Enum.Parse accepts.
            PageCmd.Execute(Convert.ToString((int)MC_GradientPageCmd.OPEN));
        }

        #endregion loadedCmd

        #region pageCmd

        public override bool PageCmd_CanExecute(object parameter) => true;

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive name or number. A non-string parameter or an unknown name throws,
            // and a number with no member matches no case.
            switch ((MC_GradientPageCmd)(Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true)))
            {
                case MC_GradientPageCmd.OPEN:
                    // tPage is created only once, and later OPENs skip this.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();

                    NavigationViewModel.Instance.MC_Mode = (byte)(MC_MODE_CMD.GRADIENT);
                    newTaskID = ++newTaskID;

                    IsEnabled = true;
                    break;
                case MC_GradientPageCmd.CLOSE:

                    // Keeps tPage, so the next OPEN only sets mre again.
                    mre.Reset();

                    IsEnabled = false;
                    break;
            }
        }

        #endregion pageCmd

        #region pageThread


        /// <summary>
        /// Writes bytes 0, 1, 3, 4 and 5 of row writeAddr in the connection's send buffer and
        /// leaves the rest untouched. It does nothing while conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)(HEAD_CMD.MASTER_PROC);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                // Reads the current shared MC_Mode, so if another page has changed the mode since
                // OPEN, that mode is sent with the gradient speed.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(NavigationViewModel.Instance.MC_Mode);
                // Speed 600 (0x0258) gives byte 4 = 0x58 and byte 5 = 0x02.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(GradientSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);

                // Advances writeAddr and then wraps it modulo 512, so row 511 is followed by row
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512;
            }
        }
        #endregion pageThread
    }
}
