/*
 * Holds the gradient-effect speed for the SK108 mixed-circle lighting and turns it into one
 * send-buffer record each time the page thread calls PageThread_Proc. GradientSpeed reads and
 * writes NavigationViewModel.Instance.mixCircle.gradient.speed1 directly and bumps newTaskID when
 * the value changes. OPEN starts the page thread on first use, sets mre, switches MC_Mode to
 * GRADIENT and enables the page; CLOSE resets mre and disables it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Effects;

namespace RenraDex.Keyboard.SK108
{
    public class MC_GradientViewModel : Helpers.ViewModelBase
    {
        #region 单例

        private static MC_GradientViewModel instance = (MC_GradientViewModel)null;

        /// <summary>
        /// Lazily created on first read. Setting it to null makes the next read create a fresh
        /// instance.
        /// </summary>
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (MC_GradientViewModel.instance == null)
                {
                    MC_GradientViewModel.instance = new MC_GradientViewModel();
                }
                return MC_GradientViewModel.instance;
            }
            set { MC_GradientViewModel.instance = value; }
        }
        #endregion

        #region 变量
        public int GradientSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.gradient.speed1; }
            set
            {
                // Narrowed to ushort on store. For example, 65537 is kept as 1, and an equal value
                // is ignored without bumping newTaskID.
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (ushort)value;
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
            // Case is ignored when parsing. A non-string parameter or an unknown name throws
            // instead of reaching the switch.
            MC_GradientPageCmd mC_GradientPageCmd = (MC_GradientPageCmd)System.Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true);
            switch (mC_GradientPageCmd)
            {
                case MC_GradientPageCmd.OPEN:
                    // The thread is created once; reopening only sets mre and reasserts the mode.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.GRADIENT;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MC_GradientPageCmd.CLOSE:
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
                // Position 3 comes from the shared MC_Mode, not a literal. After this page's OPEN
                // it holds GRADIENT, unless another page has set MC_Mode since.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MC_Mode;
                // Low byte first: 1000 (0x03E8) puts 0xE8 at position 4 and 0x03 at position 5.
                // Only positions 0, 1, 3, 4 and 5 are written for this effect.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((ushort)this.GradientSpeed & 0xff);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((ushort)this.GradientSpeed >> 8);

                // Step and wrap: a record written in slot 511 moves the address to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
