/*
 * Binds the speed of the apmStream entry in NavigationViewModel.Instance.mixCircle and sends it to
 * the device. The StreamSpeed setter writes through to that shared entry and increments newTaskID
 * only on a real change. Loading the page runs OPEN, which creates the page thread once, sets mre
 * and selects APM_STREAM as MC_Mode. CLOSE resets mre. PageThread_Proc packs the mode and speed
 * into one row of the active connection's send buffer.
 */
using System;
using System.Windows;

using RenraDex.Keyboard;
using RenraDex.Keyboard.ID68;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.ID68
{
    public class MC_ApmStreamViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the singleton and stays null until Instance is first read.
        /// </summary>
        private static MC_ApmStreamViewModel _instance;

        /// <summary>
        /// Created on first access without locking, and replaceable through the setter, where null
        /// forces a rebuild on the next get.
        /// </summary>
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MC_ApmStreamViewModel();
                return _instance;
            }
            set => _instance = value;
        }

        /// <summary>
        /// The value is cast to ushort on write, so only 0..65535 survives unchanged: 65537 is
        /// stored as 1.
        /// </summary>
        public int StreamSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.apmStream.speed1;
            set
            {
                // The same value skips the write and the newTaskID increment.
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (ushort)(value);
                    newTaskID = ++newTaskID;
                }
            }
        }
        #region loadedCmd

        /// <summary>
        /// On load the page opens itself.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends OPEN's number as a string, which Enum.Parse reads as a numeric value.
            PageCmd.Execute(Convert.ToString((int)MC_ApmStreamPageCmd.OPEN));
        }

        #endregion loadedCmd

        #region pageCmd

        public override bool PageCmd_CanExecute(object parameter) => true;

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case and accepts names or numbers. A non-string parameter fails the
            // cast, and an unknown name throws. A number with no matching member falls through
            // both cases.
            switch ((MC_ApmStreamPageCmd)(Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true)))
            {
                case MC_ApmStreamPageCmd.OPEN:
                    // tPage guards against starting a second page thread when the page is opened
                    // again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();

                    NavigationViewModel.Instance.MC_Mode = (byte)(MC_MODE_CMD.APM_STREAM);
                    newTaskID = ++newTaskID;

                    IsEnabled = true;
                    break;
                case MC_ApmStreamPageCmd.CLOSE:

                    // Leaves tPage alive, so reopening just sets mre.
                    mre.Reset();

                    IsEnabled = false;
                    break;
            }
        }

        #endregion pageCmd

        #region pageThread


        /// <summary>
        /// Appends one record per run to the send buffer of fastConnList[conn_index]. It fills
        /// bytes 0, 1, 3, 4 and 5, and leaves the rest of the row as it was.
        /// </summary>
        public override void PageThread_Proc()
        {
            // With no connection selected (conn_index -1), the run does nothing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)(HEAD_CMD.MASTER_PROC);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(MC_MODE_CMD.APM_STREAM);
                // Little-endian split of the speed: 1000 (0x03E8) gives byte 4 = 0xE8 and byte 5 =
                // 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                // Moves to the next row and wraps after 511, so rows are reused in a ring of 512.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512;
            }
        }
        #endregion pageThread
    }
}
