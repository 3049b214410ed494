/*
 * Singleton view model for a lighting-mode page that stores one speed value in
 * NavigationViewModel.Instance.mixCircle.apmStream. OPEN creates the page thread on first use,
 * sets mre, makes APM_STREAM the current MC_Mode and bumps newTaskID. CLOSE resets mre and
 * disables the page. The thread procedure writes the speed into the next row of the active
 * connection's 512-row send ring.
 */
using System;

namespace RenraDex.Keyboard.GD64S
{
    public class MC_ApmStreamViewModel : Helpers.ViewModelBase
    {
        private static MC_ApmStreamViewModel mC_ApmStreamViewModel;
        /// <summary>
        /// The instance is created lazily on the first read, and the setter can replace it for all
        /// later reads.
        /// </summary>
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (mC_ApmStreamViewModel == null)
                {
                    mC_ApmStreamViewModel = new MC_ApmStreamViewModel();
                }
                return mC_ApmStreamViewModel;
            }
            set
            {
                mC_ApmStreamViewModel = value;
            }
        }
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apmStream.speed1;
            }
            set
            {
                // The comparison is done on the int before the UInt16 cast. A negative input such
                // as -1 therefore differs from the stored value, is stored as 65535, and bumps
                // newTaskID.
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page runs PageCmd with "OPEN", the same path a caller would use to open
            // it.
            PageCmd.Execute((object)Enum.GetName(typeof(MC_ApmStreamPageCmd), MC_ApmStreamPageCmd.OPEN));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an MC_ApmStreamPageCmd, matched ignoring case.
            // Other types throw InvalidCastException and unknown names throw ArgumentException.
            switch ((MC_ApmStreamPageCmd)System.Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true))
            {
                case MC_ApmStreamPageCmd.OPEN:
                    {
                        // PageThreadInit(30) runs only while tPage is null, which makes only the
                        // first OPEN create the page thread.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_STREAM;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MC_ApmStreamPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }
        /// <summary>
        /// If conn_index is -1 nothing is written. Otherwise bytes 0, 1, 3, 4 and 5 of the row at
        /// writeAddr are filled, and writeAddr advances modulo 512, so 511 wraps to 0. Unwritten
        /// bytes of the row keep their previous contents.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 2;
                // The low speed byte goes to byte 4 and the high byte to byte 5. For example, 258
                // (0x0102) gives 2 and 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
