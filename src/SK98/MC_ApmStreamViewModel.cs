/*
 * Exposes the speed of one lighting mode to the UI and queues it for the connected keyboard. The
 * value is read from and written to NavigationViewModel.Instance.mixCircle.apmStream, shared with
 * any other code using that struct. OPEN starts the page thread when none exists, sets mre,
 * selects this mode through MC_Mode and bumps newTaskID; CLOSE resets mre and turns the page off.
 * PageThread_Proc packs the current speed into one row of the send buffer.
 */
using System;

namespace RenraDex.Keyboard.SK98
{
    public class MC_ApmStreamViewModel : Helpers.ViewModelBase
    {
        #region singleton
        /// <summary>
        /// Lazily created on first access; the setter can replace or clear it, and a cleared
        /// instance is rebuilt on the next read.
        /// </summary>
        static MC_ApmStreamViewModel _Instance;
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_ApmStreamViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }
        #endregion

        #region style ViewModels
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apmStream.speed1; }
            // Because of the UInt16 cast, 65537 is stored as 1; the setter compares the raw int
            // first, so reassigning the current value does not bump newTaskID.
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        #endregion

        #region override

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matching is case-insensitive; a name not in the enum throws, as does any parameter
            // that is not a string.
            var cmdType = (MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true);
            switch (cmdType)
            {
                case MC_ApmStreamPageCmd.OPEN:
                    // The thread is created only on the first OPEN, when tPage is still null.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MC_ApmStreamPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 skips the whole write, leaving the buffer and writeAddr as they
            // were.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Column 3 carries 2 for this view model; the other mode view models write
                // different values in the same column.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 2;

                // Little-endian split of the speed: 513 yields 1 in column 4 and 2 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                // After the row is filled, writeAddr steps forward and wraps at 512, reusing row 0
                // after row 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
