/*
 * Edits the colour and custom-colour flag of the normally lighting mode, which has no speed. The
 * values are stored in NavigationViewModel.Instance.mixCircle.normally, and changes bump the
 * inherited newTaskID counter. A colour change also pops a tray balloon. Opening the page starts
 * the page thread once, resumes it and selects NORMALLY as MC_Mode, while closing pauses it.
 * PageThread_Proc queues mode and colour into the active connection's send ring.
 */
using Helpers;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.MOON65
{
    public class MC_NormallyViewModel : ViewModelBase
    {
        #region --- NotifyProperty definitions ---
        /// <summary>
        /// Null until Instance is first read or assigned.
        /// </summary>
        private static MC_NormallyViewModel instance = null;

        /// <summary>
        /// Creates the instance on first read; the setter may replace it.
        /// </summary>
        public static MC_NormallyViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_NormallyViewModel();
                }
                return instance;
            }

            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// The getter returns a new opaque brush on each read, and only R, G and B are compared, so
        /// alpha is ignored. A null brush throws NullReferenceException at value.Color.
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r, NavigationViewModel.Instance.mixCircle.normally.g, NavigationViewModel.Instance.mixCircle.normally.b)); }
            set
            {
                if (
                        NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R ||
                        NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G ||
                        NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B
                    )
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;
                    // Appears only when the colour actually changed, for 2000 ms, using the tray
                    // icon's own title and a fixed confirmation message.
                    MainWindowViewModel.Instance.notifyIcon.ShowBalloonTip(2000, MainWindowViewModel.Instance.notifyIcon.BalloonTipTitle, "普通模式燈光配置成功", System.Windows.Forms.ToolTipIcon.None);
                }
            }
        }

        /// <summary>
        /// Bumps newTaskID on every assignment, even an unchanged one.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.normally.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
                newTaskID++;
            }
        }


        #endregion

        #region --- Page Init ---
        /// <summary>
        /// Routes page loading through the same OPEN path as PageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) { PageCmd.Execute(mc_normally_page_cmd.OPEN.ToString()); }

        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // Parses the string parameter ignoring case. A name that is not a mc_normally_page_cmd
            // member makes Enum.Parse throw ArgumentException.
            switch ((mc_normally_page_cmd)Enum.Parse(typeof(mc_normally_page_cmd), (string)parameter, true))
            {
                case mc_normally_page_cmd.OPEN:
                    // Only the first open creates the thread; later opens only resume it.
                    if (tPage == null) PageThreadInit(30);      //如果子线程尚未初始化，首先初始化子线程
                    mre.Set();                                  //子线程假死恢复
                    // CLOSE leaves MC_Mode as NORMALLY until another page is opened.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY; newTaskID++;
                    IsEnabled = true;
                    break;
                case mc_normally_page_cmd.CLOSE:
                    mre.Reset();                                //子线程假死开始
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // No record is written while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // No speed exists for this mode, so bytes 4 and 5, like 2, 6 and 7, keep whatever
                // the row held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.NORMALLY;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;

                // Wraps at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
