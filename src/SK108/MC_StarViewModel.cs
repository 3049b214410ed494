/*
 * Holds the star-effect speed for the SK108 mixed-circle lighting and turns it into one
 * send-buffer record on each page-thread pass. StarSpeed reads and writes
 * NavigationViewModel.Instance.mixCircle.star.speed1 directly and bumps newTaskID on a change.
 * OPEN starts the page thread on first use, sets mre, switches MC_Mode to STAR and enables the
 * page; CLOSE resets mre and disables it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Effects;

namespace RenraDex.Keyboard.SK108
{
    public class MC_StarViewModel : Helpers.ViewModelBase
    {
        #region 单例

        private static MC_StarViewModel instance = (MC_StarViewModel)null;

        /// <summary>
        /// Created lazily on first access; the setter lets the instance be swapped or cleared.
        /// </summary>
        public static MC_StarViewModel Instance
        {
            get
            {
                if (MC_StarViewModel.instance == null)
                {
                    MC_StarViewModel.instance = new MC_StarViewModel();
                }
                return MC_StarViewModel.instance;
            }
            set { MC_StarViewModel.instance = value; }
        }
        #endregion

        #region 变量
        public int StarSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.star.speed1; }
            set
            {
                // The stored value is a ushort, so 65536 is kept as 0. Setting the current value
                // does nothing.
                if (NavigationViewModel.Instance.mixCircle.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #endregion

        #region 命令
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored; an unknown name or a non-string parameter throws before any state
            // changes.
            MC_StarPageCmd mC_StarPageCmd = (MC_StarPageCmd)System.Enum.Parse(typeof(MC_StarPageCmd), (string)parameter, true);
            switch (mC_StarPageCmd)
            {
                case MC_StarPageCmd.OPEN:
                    // The thread is started once, and later OPENs only set mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.STAR;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MC_StarPageCmd.CLOSE:
                    mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }
        #endregion

        #region 线程
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Literal 6 at position 3. Speed is written low byte first: 500 (0x01F4) gives
                // 0xF4 at position 4 and 0x01 at position 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 6;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((ushort)this.StarSpeed & 0xff);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((ushort)this.StarSpeed >> 8);

                // Wraps at 512, so the slot after 511 is 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
