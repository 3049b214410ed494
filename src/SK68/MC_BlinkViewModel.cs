/*
 * Holds the speed, colour and custom-colour flag of one lighting mode, and while its page is open
 * writes them into the send buffer of the current HID connection. The values are kept in
 * NavigationViewModel.Instance.mixCircle.blink rather than in this class, and speed or colour
 * changes bump newTaskID only when something differs. OPEN, issued on load, calls
 * PageThreadInit(30) the first time, sets mre, selects BLINK as MC_Mode and enables the page.
 * CLOSE resets mre and disables it. Each PageThread_Proc call writes one row at writeAddr and then
 * advances it within 0..511.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

using RenraDex.Helpers;

namespace RenraDex.Keyboard.SK68
{
    /// <summary>
    /// MC_Blink类 - 闪烁
    /// </summary>
    public class MC_BlinkViewModel : ViewModelBase
    {
        #region Public Static Variables
        private static MC_BlinkViewModel _instance = null;
        public static MC_BlinkViewModel Instance
        {
            // First access creates the instance. The setter can substitute another, and setting
            // null causes a new one to be built on the next read.
            get { if (_instance == null) { _instance = new MC_BlinkViewModel(); } return _instance; }
            set { _instance = value; }
        }
        #endregion

        #region Public Variables
        public Int32 BlinkSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.blink.speed1; }
            // Comparison with the stored value happens before the UInt16 cast, so a repeated speed
            // does not bump newTaskID. For example, 70000 is stored as 4464.
            set { if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value) { NavigationViewModel.Instance.mixCircle.blink.speed1 = (UInt16)value; newTaskID++; } }
        }
        public SolidColorBrush BlinkColor
        {
            // A new opaque brush is made from the stored bytes on every read, so assigned alpha
            // values are not kept.
            get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b));
            // One differing channel is enough to rewrite all three and bump newTaskID once. For
            // example, (255,0,0) over (255,0,1) is a change, and alpha is not compared.
            set { if(NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R ||
                        NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G ||
                        NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                { NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                  NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B; newTaskID++; }}
        }
        public Byte IsCustomRGB { get {return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB;}
            // This setter bumps newTaskID on every assignment, including one that writes the same
            // value.
            set { NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value; newTaskID++; }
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
            // Parsing is case-insensitive. Names outside MC_BlinkPageCmd throw ArgumentException,
            // and a non-string parameter fails the cast.
            MC_BlinkPageCmd cmd = (MC_BlinkPageCmd)Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_BlinkPageCmd.OPEN:
                    // Because tPage stays set after the first OPEN, later OPENs skip
                    // PageThreadInit.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BlinkPageCmd.CLOSE:
                    // Only mre and IsEnabled change. Speed, colour, flag and MC_Mode stay for the
                    // next OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        #endregion

        #region Page Thread
        public override void PageThread_Proc()
        {
            // Writing happens only while conn_index is not -1. Otherwise this call changes
            // nothing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // This page writes 8 at index 3, where the reptile page writes 9. The rest of the
                // row uses the same positions.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)BlinkSpeed;
                // Speed goes out little-endian: 258 gives 2 at index 4 and 1 at index 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(BlinkSpeed >> 8);
                // The custom-colour flag sits at index 8, ahead of the R, G and B bytes at 9 to
                // 11. Indexes 2, 6 and 7 are not set.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each BlinkColor read builds a separate brush, so this row uses three brushes to
                // get the three channels.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The increment and modulo keep writeAddr in 0..511: 511 becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
