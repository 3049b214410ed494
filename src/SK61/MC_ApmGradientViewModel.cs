/*
 * Runs one lighting mode as a singleton view model. Its only setting, a speed, lives in the shared
 * NavigationViewModel.Instance.mixCircle.apmGradient record, so every reader sees the same value.
 * OPEN starts the page thread once, signals mre, selects APM_GRADIENT in MC_Mode and increments
 * newTaskID. CLOSE resets mre and disables the page. PageThread_Proc copies the current speed into
 * one row of the active connection's HID send ring.
 */
using Helpers;
using System;
using System.IO.Ports;

namespace RenraDex.Keyboard.SK61
{
    public class MC_ApmGradientViewModel : ViewModelBase
    {
        private const string COMMAND_OPEN = "OPEN";
        #region 字段、属性、构造函数
        static MC_ApmGradientViewModel _instance = null;
        /// <summary>
        /// Built lazily on the first read. The setter can swap the instance, and after it is set to
        /// null the next read builds a fresh one.
        /// </summary>
        public static MC_ApmGradientViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_ApmGradientViewModel();
                }
                return _instance;
            }

            set { _instance = value; }
        }
        /// <summary>
        /// The setter casts to UInt16, so large values wrap: 70000 is stored as 4464. newTaskID
        /// increments only when the incoming value differs from the stored speed1.
        /// </summary>
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apmGradient.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (UInt16)value;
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
            // Enum.Parse ignores case, so "open" matches OPEN. A non-string parameter throws
            // InvalidCastException, and a string naming no member throws ArgumentException.
            MC_ApmGradientPageCmd cmd = (MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is still null, so later opens just set
                    // mre again on the existing thread.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();

                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmGradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        #endregion
        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no active connection, and the tick writes nothing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout: column 0 is 8, column 1 is 11, and column 3 is 1 for this mode.
                // Columns 4 and 5 hold the speed low byte then high byte, so a speed of 300 gives
                // 44 and 1. Columns 2 and 6 onward are left as they were.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // The write index advances and wraps at 512, so 511 becomes 0 and the rows are
                // reused as a ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
