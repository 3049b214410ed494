/*
 * Lets the UI edit the speed of one keyboard lighting mode and queues that mode's settings for the
 * connected device. The speed is kept in NavigationViewModel.Instance.mixCircle.apmGradient rather
 * than in this object, so every reader shares one value. Loading the page runs OPEN, which starts
 * the page thread on first use, sets mre, switches MC_Mode and bumps newTaskID; CLOSE resets mre
 * and disables the page. PageThread_Proc turns the shared state into one row of the current
 * connection's send buffer.
 */
using System;

namespace RenraDex.Keyboard.SK98
{
    public class MC_ApmGradientViewModel : Helpers.ViewModelBase
    {
        #region singleton
        /// <summary>
        /// Built on the first read of Instance; the public setter can replace it, and assigning
        /// null makes the next read build a fresh one.
        /// </summary>
        static MC_ApmGradientViewModel _Instance;
        public static MC_ApmGradientViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_ApmGradientViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }
        #endregion

        #region style ViewModels
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apmGradient.speed1; }
            // The value is stored as UInt16, so out-of-range input wraps: 70000 is kept as 4464
            // and -1 as 65535. The comparison runs before the cast, so setting the stored value
            // again leaves newTaskID unchanged.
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
            // Parsing ignores case, so "open" also matches; a string naming no member throws, and
            // a non-string parameter fails the cast.
            var cmdType = (MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true);
            switch (cmdType)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    // tPage is null only before the first OPEN, so PageThreadInit runs once and
                    // later OPENs go straight to setting mre.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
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

        public override void PageThread_Proc()
        {
            // While conn_index is -1 no row is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 1;

                // The speed goes low byte first: 300 puts 44 in column 4 and 1 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                // writeAddr moves on one row and wraps from 511 back to 0, so the buffer is used
                // as a 512-row ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
