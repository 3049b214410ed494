/*
 * Runs a colourable lighting mode as a singleton view model. Speed, colour and a custom-colour
 * flag are all read from and written to the shared
 * NavigationViewModel.Instance.mixCircle.apm_reptile record. Changing any of them increments
 * newTaskID. OPEN creates the page thread once, signals mre, selects APM_REPTILE in MC_Mode and
 * enables the page, while CLOSE resets mre. On each tick with a live connection, PageThread_Proc
 * packs speed, flag and RGB into the current row of that connection's 512-row send ring.
 */
using Helpers;
using System;
using System.IO.Ports;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK61
{
    public class MC_ApmReptileViewModel : ViewModelBase
    {
        private const string COMMAND_OPEN = "OPEN";
        #region 字段、属性、构造函数
        static MC_ApmReptileViewModel _instance = null;
        /// <summary>
        /// Built lazily on the first read. The setter can swap the instance, and setting null makes
        /// the next read create a new one.
        /// </summary>
        public static MC_ApmReptileViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_ApmReptileViewModel();
                }
                return _instance;
            }

            set { _instance = value; }
        }
        /// <summary>
        /// The value is stored as UInt16, so 70000 wraps to 4464. newTaskID increments only when
        /// the value differs from the stored speed1.
        /// </summary>
        public int ApmReptileSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// The getter builds a new opaque brush from the stored r, g and b on every read. The
        /// setter copies only the R, G and B channels, so alpha is dropped. It increments newTaskID
        /// only if at least one channel differs. A null brush throws NullReferenceException when
        /// its Color is read.
        /// </summary>
        public SolidColorBrush ApmReptileColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;

                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Unlike the speed and colour setters, this one increments newTaskID on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB; }
            set { NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value; newTaskID++; }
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
            // Case is ignored when parsing. A non-string parameter or a name outside
            // MC_ApmReptilePageCmd throws.
            MC_ApmReptilePageCmd cmd = (MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmReptilePageCmd.OPEN:
                    // The thread is created only while tPage is null, so reopening reuses it and
                    // just sets mre.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();

                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_REPTILE;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmReptilePageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        #endregion
        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no connection, and nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Columns 0 and 1 are 8 and 11, and column 3 is 9 for this mode. Columns 4 and 5
                // hold the speed low byte then high byte, so 513 gives 1 and 2. Column 8 holds
                // IsCustomRGB, and columns 9–11 hold R, G and B.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each ApmReptileColor read below constructs a new brush from the stored bytes, so
                // all three channels come from the same apm_reptile fields.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;
                // Moves to the next row and wraps at 512, so index 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

        }
    }
}
