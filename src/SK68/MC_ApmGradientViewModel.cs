/*
 * Holds one lighting mode's speed and, while its page is open, writes that speed into the send
 * buffer of the current HID connection. The speed is not kept here but in
 * NavigationViewModel.Instance.mixCircle.apmGradient, so every read and write goes to that shared
 * state, and a changed value bumps newTaskID. OPEN, issued on load, calls PageThreadInit(30) the
 * first time, sets mre, selects APM_GRADIENT as MC_Mode and enables the page. CLOSE resets mre and
 * disables it. PageThread_Proc fills one row of the send buffer per call and advances the write
 * position.
 */
using System;
using System.Windows;
using System.Windows.Threading;

using RenraDex.Helpers;

namespace RenraDex.Keyboard.SK68
{
    /// <summary>
    /// MC_Apm类 - 渐变
    /// </summary>
    public class MC_ApmGradientViewModel : ViewModelBase
    {
        #region Public Static Variables
        private static MC_ApmGradientViewModel _instance = null;
        public static MC_ApmGradientViewModel Instance
        {
            // The first read creates the instance. The public setter can replace it, and assigning
            // null makes the next read build a new one.
            get { if (_instance == null) { _instance = new MC_ApmGradientViewModel(); } return _instance; }
            set { _instance = value; }
        }
        #endregion

        #region Public Variables
        public Int32 StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apmGradient.speed1; }
            // The check runs before the UInt16 cast, so writing the stored speed again leaves
            // newTaskID alone. A value above 65535 is cut down on storing: 70000 becomes 4464
            // (70000 − 65536).
            set { if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value) { NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (UInt16)value; newTaskID++; } }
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
            // Parsing ignores case, so "open" matches OPEN. A string naming no member throws
            // ArgumentException, and a non-string parameter fails the cast.
            MC_ApmGradientPageCmd cmd = (MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    // tPage is null only before the first OPEN, so reopening the page does not
                    // call PageThreadInit again.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmGradientPageCmd.CLOSE:
                    // CLOSE leaves tPage, MC_Mode and the stored speed as they are, so a later
                    // OPEN only has to set mre and bump newTaskID.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        #endregion

        #region Page Thread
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
                // The speed goes out low byte first. For example, 300 puts 44 at index 4 and 1 at
                // index 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // writeAddr wraps from 511 back to 0, so rows are reused as a ring of 512. Indexes
                // 2, 6 and 7 of the row are not written by this page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
