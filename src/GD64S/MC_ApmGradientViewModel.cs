/*
 * Singleton view model for one lighting-mode page. It keeps its speed in
 * NavigationViewModel.Instance.mixCircle.apmGradient and, while the page thread runs, queues that
 * speed into the active connection's send ring. Opening the page starts the page thread once, sets
 * mre, switches MC_Mode to APM_GRADIENT and bumps newTaskID; closing resets mre and clears
 * IsEnabled. A speed edit bumps newTaskID only when the stored value actually changes.
 */
using System;

namespace RenraDex.Keyboard.GD64S
{
    public class MC_ApmGradientViewModel : Helpers.ViewModelBase
    {
        private static MC_ApmGradientViewModel mC_ApmGradientViewModel;
        /// <summary>
        /// The instance is created lazily on the first read. The setter can swap in another
        /// instance, and every later read returns that one.
        /// </summary>
        public static MC_ApmGradientViewModel Instance
        {
            get
            {
                if (mC_ApmGradientViewModel == null)
                {
                    mC_ApmGradientViewModel = new MC_ApmGradientViewModel();
                }
                return mC_ApmGradientViewModel;
            }
            set
            {
                mC_ApmGradientViewModel = value;
            }
        }
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apmGradient.speed1;
            }
            set
            {
                // The comparison happens before the UInt16 cast. A value such as 65536 differs
                // from a stored 0, is stored as 0 after wrapping, and still bumps newTaskID.
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // The Loaded event goes through PageCmd with the name "OPEN", so loading the page runs
            // the same path as an explicit OPEN.
            PageCmd.Execute((object)Enum.GetName(typeof(MC_ApmGradientPageCmd), MC_ApmGradientPageCmd.OPEN));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case. A non-string parameter throws InvalidCastException and an
            // unknown name throws ArgumentException. A name that parses to neither OPEN nor CLOSE
            // does nothing.
            switch ((MC_ApmGradientPageCmd)System.Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true))
            {
                case MC_ApmGradientPageCmd.OPEN:
                    {
                        // The page thread is built only on the first OPEN, with 30 passed to
                        // PageThreadInit; later OPENs reuse it and only set mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_GRADIENT;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MC_ApmGradientPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }
        /// <summary>
        /// Fills the sendBuf.data row at writeAddr, then advances writeAddr modulo 512 so that row
        /// 511 is followed by row 0. When conn_index is -1 nothing is queued. Only bytes 0, 1, 3, 4
        /// and 5 of the row are written here, so the other bytes keep whatever that row held
        /// before.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 1;
                // The speed is split little-endian across bytes 4 and 5. For example, a speed of
                // 300 (0x012C) puts 44 in byte 4 and 1 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
