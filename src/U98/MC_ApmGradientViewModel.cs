/*
 * Singleton view model that keeps a speed in NavigationViewModel.Instance.mixCircle.apmGradient
 * and, once OPEN has run, writes a header and that speed into the next row of the connected
 * device's send buffer in PageThread_Proc. OPEN records APM_GRADIENT as MC_Mode and bumps
 * newTaskID; CLOSE resets mre and disables the page while keeping the settings.
 */
using RenraDex.Helpers;

namespace RenraDex.Keyboard.U98
{
    #region 003、MC_ApmGradient 渐变走马灯
    public class MC_ApmGradientViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created Instance; the Instance setter can replace it.
        /// </summary>
        private static MC_ApmGradientViewModel _instance;
        #region 实例化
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
            set => _instance = value;
        }
        #endregion 实例化
        /// <summary>
        /// Same change check and ushort wrap as the Wv speed: 65537 is stored as 1 and -1 as 65535,
        /// so reads stay within 0 to 65535.
        /// </summary>
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apmGradient.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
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
            // Parsing ignores case; an unknown name, null or a non-string parameter throws.
            MC_ApmGradientPageCmd cmd = (MC_ApmGradientPageCmd)System.Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    {
                        // PageThreadInit runs only while tPage is null. CLOSE leaves tPage set, so
                        // a reopen only calls mre.Set().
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
        /// Writes nothing while conn_index is -1. Otherwise it fills the row at writeAddr and
        /// advances it.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                // Header bytes go to columns 0, 1 and 3; column 2 is not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x01;

                // Speed is written little-endian: 1000 (0x03E8) gives 0xE8 in column 4 and 0x03 in
                // column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((ushort)StreamSpeed >> 8);

                // Wraps at 512: row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
    #endregion
}
