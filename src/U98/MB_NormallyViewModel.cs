/*
 * Keeps the colour and custom flag of a static LED effect page and writes them into outgoing
 * device frames. Both properties are backed by the shared
 * NavigationViewModel.Instance.mixButtom.normally record, and each change increments newTaskID.
 * OPEN records the mode and enables the page, and CLOSE disables it. PageThread_Proc copies the
 * current values into the next row of the connected device's send buffer.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.U98
{
    public class MB_NormallyViewModel : ViewModelBase
    {
        #region 静态成员
        private static MB_NormallyViewModel instance = null;
        /// <summary>
        /// The instance is created lazily on the first read. The setter can replace it, and setting
        /// null makes the next read create a fresh instance.
        /// </summary>
        public static MB_NormallyViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_NormallyViewModel();
                return instance;
            }

            set { instance = value; }
        }
        #endregion
        #region 公开成员
        /// <summary>
        /// LED颜色属性
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            // Each read returns a new opaque brush built from the stored r, g and b, because
            // Color.FromRgb sets alpha to 255. Changing that brush does not change the record.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r, NavigationViewModel.Instance.mixButtom.normally.g, NavigationViewModel.Instance.mixButtom.normally.b)); }
            set
            {
                // This setter has no IsEnabled check, so it writes even while the page is closed.
                // When any channel differs, it stores the new channels, increments newTaskID and
                // raises a change notification for NormallyColor. The alpha channel is ignored.
                if (NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R || NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G || NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    newTaskID++;
                    NotifyPropertyChanged("NormallyColor");
                }
            }
        }

        public Byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB; }
            // The value is stored and newTaskID is incremented on every assignment, even when the
            // value is unchanged.
            set
            {
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion

        #region 页面加载/关闭处理函数
        //========================================================
        // 函数：LoadedCmd_Execute(object parameter)
        // 功能：用户界面加载完成后，发送打开命令，函数立即返回
        //========================================================
        public override void LoadedCmd_Execute(object parameter)
        {
            //发命令
            PageCmd.Execute("OPEN");
        }
        #endregion
        #region 界面命令处理函数
        //==========================================================
        // 函数: PageCmd_CanExecute(object parameter)
        // 功能：命令处理准备函数
        //==========================================================
        public override bool PageCmd_CanExecute(object parameter)
        {
            return (true);
        }

        //==========================================================
        // 函数: PageCmd_Execute(object parameter)
        // 功能：命令处理函数
        //==========================================================
        public override void PageCmd_Execute(object parameter)
        {
            // The parse is case-insensitive. An unknown name throws ArgumentException, and a
            // parameter that is not a string throws on the cast.
            switch ((MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (String)parameter, true))
            {
                case MB_NormallyPageCmd.OPEN:
                    // The page thread is set up with PageThreadInit(30) only while tPage is null.
                    // Later OPENs only set mre again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // The frame carries the same NORMALLY constant in byte 2.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MB_NormallyPageCmd.CLOSE:
                    // CLOSE resets mre and clears IsEnabled. Because the colour setter ignores
                    // IsEnabled, colour edits still reach the record after CLOSE.
                    mre.Reset();
                    IsEnabled = false;
                    break;

            }
        }
        #endregion
        /// <summary>
        /// 界面线程处理
        /// </summary>
        public override void PageThread_Proc()
        {
            // No connection, shown by conn_index -1, means no frame is queued. Otherwise the row
            // at writeAddr of that connection's sendBuf is filled.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 and 1 are the MASTER_PROC and MB header.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.MB;
                // The mode is this page's constant, not the shared MB_Mode, so a change made by
                // another page is not sent from here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)MB_MODE_CMD.NORMALLY;
                // This frame carries no speed, and bytes 3 to 7 keep what the row already held.
                // Byte 8 is the custom flag and bytes 9 to 11 are R, G and B.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;
                // writeAddr advances only after the row is complete and wraps modulo 512. For
                // example, 511 plus 1 gives 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
