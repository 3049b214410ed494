/*
 * Runs a speed-only lighting mode as a singleton view model. The speed is kept in the shared
 * NavigationViewModel.Instance.mixCircle.apmStream record, not in this class. OPEN creates the
 * page thread on first use, signals mre, sets MC_Mode to APM_STREAM and increments newTaskID.
 * CLOSE resets mre and clears IsEnabled. Each PageThread_Proc tick with an active connection
 * writes the speed into the current row of that connection's HID send ring and advances the ring
 * index.
 */
using Helpers;
using System;

namespace RenraDex.Keyboard.SK61
{
    public class MC_ApmStreamViewModel : ViewModelBase
    {
        private const string COMMAND_OPEN = "OPEN";
        #region 字段、属性、构造函数
        static MC_ApmStreamViewModel _instance = null;
        /// <summary>
        /// Built lazily on the first read. The public setter can swap in another instance.
        /// </summary>
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_ApmStreamViewModel();
                }
                return _instance;
            }

            set { _instance = value; }
        }
        /// <summary>
        /// Writes are cast to UInt16, so 65537 is stored as 1. newTaskID increments only when the
        /// value actually changes.
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apmStream.speed1;
            }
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
        #region 命令
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(COMMAND_OPEN);
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A non-string parameter or an unknown command name throws.
            MC_ApmStreamPageCmd cmd = (MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmStreamPageCmd.OPEN:
                    // The thread is created only once. Later OPEN commands only set mre again.
                    if (tPage == null)
                        PageThreadInit(30);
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
        #endregion
        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no device, and the tick does nothing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Column 3 is 2 for this mode, after fixed columns 0 = 8 and 1 = 11. Columns 4 and
                // 5 carry the speed low byte then high byte, so 1000 gives 232 and 3. Other
                // columns keep whatever the row held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // Advances the ring index and wraps at 512, so 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

        }
    }
}
