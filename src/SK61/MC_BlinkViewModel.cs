/*
 * Runs a colourable lighting mode as a singleton view model backed by the shared
 * NavigationViewModel.Instance.mixCircle.blink record. Speed, RGB colour and a custom-colour flag
 * are stored there, and changing them increments newTaskID. OPEN creates the page thread once,
 * signals mre, sets MC_Mode to BLINK and enables the page. CLOSE resets mre. While a connection is
 * active, each PageThread_Proc call packs the settings into the current row of that connection's
 * 512-row send ring and moves the ring index on.
 */
using Helpers;
using System;

namespace RenraDex.Keyboard.SK61
{
    public class MC_BlinkViewModel : ViewModelBase
    {
        private const string COMMAND_OPEN = "OPEN";
        #region 字段、属性、构造函数
        static MC_BlinkViewModel _instance = null;
        /// <summary>
        /// Built lazily on the first read. The setter can replace the instance or clear it for
        /// rebuilding.
        /// </summary>
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_BlinkViewModel();
                }
                return _instance;
            }

            set { _instance = value; }
        }
        /// <summary>
        /// The setter casts to UInt16, so 70000 wraps to 4464. newTaskID increments only when the
        /// value differs from speed1.
        /// </summary>
        public int BlinkSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.blink.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// The getter returns a new opaque brush built from r, g and b on each read. The setter
        /// keeps only the R, G and B channels, ignores alpha, and increments newTaskID only if a
        /// channel changed. A null brush throws when its Color is read.
        /// </summary>
        public System.Windows.Media.SolidColorBrush BlinkColor
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;

                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Every assignment increments newTaskID, including one that writes the same value again.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB; }
            set { NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value; newTaskID++; }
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
            // Case is ignored. A non-string parameter or a name not in MC_BlinkPageCmd throws.
            MC_BlinkPageCmd cmd = (MC_BlinkPageCmd)Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_BlinkPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so reopening just sets mre on
                    // the existing thread.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();

                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BlinkPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        #endregion
        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no connection, and nothing is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Columns 0 and 1 are 8 and 11, and column 3 is 8 for this mode. Columns 4 and 5
                // hold the speed low byte then high byte, so 258 gives 2 and 1. Column 8 is
                // IsCustomRGB, and columns 9–11 are R, G and B.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each BlinkColor read builds a fresh brush from the same blink.r, g and b fields.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                // Advances to the next row and wraps at 512, so 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
