/*
 * Holds the speed, colour and custom-colour flag of one lighting mode, and while its page is open
 * writes them into the send buffer of the current HID connection. All three values live in
 * NavigationViewModel.Instance.mixCircle.apm_reptile, so this class only reads and writes that
 * shared state and bumps newTaskID when they change. OPEN, issued on load, calls
 * PageThreadInit(30) the first time, sets mre, selects APM_REPTILE as MC_Mode and enables the
 * page. CLOSE resets mre and disables it. Each PageThread_Proc call fills one buffer row and moves
 * writeAddr on by one.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

using RenraDex.Helpers;

namespace RenraDex.Keyboard.SK68
{
    /// <summary>
    /// MC_Apm类 - 爬行虫
    /// </summary>
    public class MC_ApmReptileViewModel : ViewModelBase
    {
        #region Public Static Variables
        private static MC_ApmReptileViewModel _instance = null;
        public static MC_ApmReptileViewModel Instance
        {
            // The instance is created lazily on first read. Assigning through the setter swaps it,
            // and assigning null forces a fresh one on the next read.
            get { if (_instance == null) { _instance = new MC_ApmReptileViewModel(); } return _instance; }
            set { _instance = value; }
        }
        #endregion

        #region Public Variables
        public Int32 ApmReptileSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.speed1; }
            // The comparison is made against the Int32 before the UInt16 cast, so only a differing
            // value is stored and bumps newTaskID. For example, 70000 is stored as 4464.
            set { if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value) { NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (UInt16)value; newTaskID++; } }
        }
        public SolidColorBrush ApmReptileColor
        {
            // Each read builds a new opaque brush from the three stored bytes, so the alpha of any
            // brush assigned earlier is lost.
            get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b));
            // If any one channel differs, all three are overwritten and newTaskID rises once. For
            // example, storing (10,20,30) over (10,20,31) counts as a change, and the alpha of
            // value is ignored.
            set { if(NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R ||
                        NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G ||
                        NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
                { NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                  NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B; newTaskID++; }}
        }
        public Byte IsCustomRGB { get {return NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB;}
            // Unlike speed and colour, this setter bumps newTaskID on every assignment, even when
            // the same byte is written again.
            set { NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value; newTaskID++; }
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
            // The match is case-insensitive. An unknown name throws ArgumentException, and a
            // non-string parameter throws on the cast.
            MC_ApmReptilePageCmd cmd = (MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmReptilePageCmd.OPEN:
                    // Once tPage is set it stays set, so repeated OPEN commands do not call
                    // PageThreadInit again.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_REPTILE;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmReptilePageCmd.CLOSE:
                    // Only mre and IsEnabled change on CLOSE. The stored settings and MC_Mode
                    // remain for the next OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        #endregion

        #region Page Thread
        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Index 3 carries a per-mode value. This page writes 9, where the gradient, stream
                // and blink pages in this folder write 1, 2 and 8.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)ApmReptileSpeed;
                // Speed is split low byte first: 513 gives 1 at index 4 and 2 at index 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(ApmReptileSpeed >> 8);
                // The flag goes at index 8 and the colour channels at 9 to 11. Indexes 2, 6 and 7
                // are left untouched.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Every read of ApmReptileColor builds its own brush, so this row reads the stored
                // bytes through three separate brushes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // writeAddr stays in 0..511; after 511 it returns to 0 and starts overwriting the
                // oldest rows.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
