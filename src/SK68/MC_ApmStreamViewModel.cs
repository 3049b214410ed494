/*
 * Keeps one lighting mode's speed in NavigationViewModel.Instance.mixCircle.apmStream, and while
 * its page is open writes it into the current HID connection's send buffer. OPEN, issued when the
 * page loads, calls PageThreadInit(30) only the first time, sets mre, switches MC_Mode to
 * APM_STREAM and enables the page. CLOSE resets mre and disables it. Setting a new speed bumps
 * newTaskID. PageThread_Proc writes one row per call and advances writeAddr around a 512-row ring.
 */
using System;
using System.Windows;
using System.Windows.Threading;

using RenraDex.Helpers;

namespace RenraDex.Keyboard.SK68
{
    /// <summary>
    /// MC_Apm类 - 流光
    /// </summary>
    public class MC_ApmStreamViewModel : ViewModelBase
    {
        #region Public Static Variables
        private static MC_ApmStreamViewModel _instance = null;
        public static MC_ApmStreamViewModel Instance
        {
            // Lazily creates the shared instance. The setter lets callers replace it, and a null
            // assignment makes the next read create another.
            get { if (_instance == null) { _instance = new MC_ApmStreamViewModel(); } return _instance; }
            set { _instance = value; }
        }
        #endregion        

        #region Public Variables
        public Int32 StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apmStream.speed1; }
            // The new Int32 is compared with the stored value before the UInt16 cast, so an
            // unchanged speed does not bump newTaskID. A value such as 65537 is stored as 1.
            set { if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value) { NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (UInt16)value; newTaskID++; } }
        }
        #endregion

        #region Command Methods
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
            // Case is ignored, so "close" matches CLOSE. An unknown name throws ArgumentException,
            // and a non-string parameter fails the cast.
            MC_ApmStreamPageCmd cmd = (MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmStreamPageCmd.OPEN:
                    // tPage remains non-null after the first OPEN, which keeps PageThreadInit from
                    // running twice.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmStreamPageCmd.CLOSE:
                    // CLOSE does not clear MC_Mode, tPage or the speed, so reopening resumes with
                    // the same settings.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        #endregion

        #region Page Thread
        public override void PageThread_Proc()
        {
            // A conn_index of -1 skips the whole write, so writeAddr is not advanced either.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Index 3 differs between mode pages. This page writes 2 there, where the gradient
                // page writes 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)StreamSpeed;
                // The high byte of the speed goes at index 5: 1000 gives 232 at index 4 and 3 at
                // index 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // After 511 the index wraps to 0, so the ring holds 512 rows and old ones are
                // overwritten. Indexes 2, 6 and 7 of the row stay as they were.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
