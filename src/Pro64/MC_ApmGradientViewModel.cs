/*
 * Holds one speed setting for a lighting mode and, while its page is open, queues that speed into
 * the connected device's outgoing buffer. The value lives in
 * NavigationViewModel.Instance.mixCircle.apmGradient, so this view-model keeps no copy of its own.
 * OPEN creates the page thread on first use, sets mre, switches MC_Mode and enables the page.
 * CLOSE resets mre. PageThread_Proc writes one buffer row per call with mode code 1 in byte 3.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Pro64
{
    public class MC_ApmGradientViewModel : ViewModelBase
    {
        private static MC_ApmGradientViewModel instance;
        #region UI对象

        #endregion


        /// <summary>
        /// The instance is created lazily on the first get, with no locking. The setter can replace
        /// it, and setting null makes the next get build a fresh one.
        /// </summary>
        public static MC_ApmGradientViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MC_ApmGradientViewModel();
                return instance;
            }

            set
            {
                instance = value;
            }
        }

        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apmGradient.speed1;
            }

            // The int is compared before the ushort cast, so out-of-range input wraps: 70000 is
            // stored as 4464 and -1 as 65535. newTaskID moves only when the stored value changes.
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        #region UI Functions

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(Functions.Keys.INIT);
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string that names a MC_ApmGradientPageCmd member, with case
            // ignored, or this line throws. A parsed name other than OPEN or CLOSE falls to
            // default and does nothing.
            MC_ApmGradientPageCmd s = (MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true);
            switch (s)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    // The page thread is created only once, with argument 30. Later OPENs just set
                    // mre again.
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
                default:
                    break;
            }
        }

        #endregion

        #region 流程线程

        public override void PageThread_Proc()
        {
            // While conn_index is -1, nothing is written and writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 1;
                // The speed goes in low byte first: 300 (0x012C) gives byte 4 = 0x2C and byte 5 =
                // 0x01. Byte 2 and bytes 6 onward are not written here, so they keep whatever the
                // row already held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                // The row index wraps at 512, so 511 becomes 0 and old rows are overwritten in
                // ring order.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion


    }
}
