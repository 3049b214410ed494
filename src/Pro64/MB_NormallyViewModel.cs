/*
 * Backs the mixed-mode page where every key shows one chosen colour, with the colour and a
 * colour-choice byte stored in NavigationViewModel.Instance.mixButtom.normally rather than in this
 * object. The colour and flag setters bump newTaskID, the same counter that OPEN bumps. OPEN
 * creates the page thread if needed, sets mre, marks MB_Mode as NORMALLY and enables the page,
 * while CLOSE resets mre and disables it. Each PageThread_Proc call writes the mode, flag and RGB
 * bytes into the next row of the connected device's 512-row send buffer.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.Pro64
{
    /// <summary>
    /// 混合模式-全键位自定义，按键变色
    /// </summary>
    public class MB_NormallyViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the instance handed out by Instance, which is created on its first read. The
        /// Instance setter can replace it with any object, including null, and the next read then
        /// builds a new one.
        /// </summary>
        private static MB_NormallyViewModel _instance;
        public static MB_NormallyViewModel Instance
        {
            get { if (null == _instance) { _instance = new MB_NormallyViewModel(); } return MB_NormallyViewModel._instance; }
            set { MB_NormallyViewModel._instance = value; }
        }
        /// <summary>
        /// 用于选择列表的颜色。
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            // Builds a new brush on every read from the stored r, g and b bytes. Color.FromRgb
            // gives full opacity, and changing the returned brush does not change the stored
            // colour.
            get
            {
                SolidColorBrush brush;
                brush = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r,
                    NavigationViewModel.Instance.mixButtom.normally.g, NavigationViewModel.Instance.mixButtom.normally.b));
                return brush;
            }
            // Only R, G and B are compared and stored, so a change in alpha alone is ignored. When
            // any channel differs, all three are stored, newTaskID is bumped and the event name is
            // traced. Setting an equal colour does nothing, and a null brush throws at
            // value.Color.
            set
            {
                // 检查是否变化
                if (((NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R) 
                    || (NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G)
                    || (NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B)))
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    this.newTaskID++;
                    ReportToDB("MB-Select-NormallyColor");
                }
            }
        }
        /// <summary>
        /// 用于变色选择
        /// </summary>
        public Byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB;
            }
            // Unlike the colour setter, this bumps newTaskID on every assignment, even when the
            // value is unchanged.
            set
            {
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                this.newTaskID++;
            }
        }
        /// <summary>
        ///  <see cref="Helpers.ViewModelBase.LoadedCmdProcess(object)"/>
        /// </summary>
        /// <param name="parameter"> see <see cref="Helpers.ViewModelBase.LoadedCmdProcess(object)"/></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page is handled as an OPEN command, so the page thread is started or
            // reused as soon as the view is shown.
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            // OPEN and CLOSE are always allowed, in any order and any number of times.
            return true;
        }
        /// <summary>Records the user's selection (an event name) in the program's trace log.</summary>
        private void ReportToDB(string evt)
        {
            System.Diagnostics.Trace.WriteLine(evt);
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an MB_NormallyPageCmd member, matched ignoring
            // case, so "open" works. A non-string throws at the cast, and a null or unknown name
            // makes Enum.Parse throw.
            MB_NormallyPageCmd se = (MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true);
            switch (se)
            {
                case MB_NormallyPageCmd.OPEN:
                    // The page thread is created only while tPage is null, so later OPENs reuse
                    // the existing one.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    // mre is set here and reset by CLOSE, so its state follows whether the page is
                    // open.
                    mre.Set();
                    // In this file, byte 2 of each record that PageThread_Proc writes is taken
                    // from MB_Mode, so it reads back the value set here.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                    // 重新发送事件
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_NormallyPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // While conn_index is -1, nothing is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Each call fills one row of the two-dimensional sendBuf.data at writeAddr. Bytes
                // 0 and 1 take fixed values, byte 2 the mode, byte 7 the flag and bytes 8 to 10
                // the colour. Bytes 3 to 6 are not written by this page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (Byte)NavigationViewModel.Instance.MB_Mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = this.IsCustomRGB;
                // Each read of NormallyColor builds a fresh brush, so R, G and B come from three
                // separate reads of the stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.NormallyColor.Color.B;
                // The row is filled before writeAddr moves past it. The index then wraps at 512,
                // so 511 becomes 0 and rows are reused as a ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
