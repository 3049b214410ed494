/*
 * Holds the stream-effect speed for the SK108 mixed-circle lighting and emits it as one
 * send-buffer record each time the page thread calls PageThread_Proc. StreamSpeed is a
 * pass-through to NavigationViewModel.Instance.mixCircle.stream.speed1 that bumps newTaskID on a
 * change. OPEN starts the page thread on first use, sets mre, switches MC_Mode to STREAM and
 * enables the page; CLOSE resets mre and disables it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Effects;

namespace RenraDex.Keyboard.SK108
{
    public class MC_StreamViewModel : Helpers.ViewModelBase
    {
        #region 单例

        private static MC_StreamViewModel instance = (MC_StreamViewModel)null;

        /// <summary>
        /// Single shared instance, built when first read; the setter can replace it.
        /// </summary>
        public static MC_StreamViewModel Instance
        {
            get
            {
                if (MC_StreamViewModel.instance == null)
                {
                    MC_StreamViewModel.instance = new MC_StreamViewModel();
                }
                return MC_StreamViewModel.instance;
            }
            set { MC_StreamViewModel.instance = value; }
        }
        #endregion

        #region 变量
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.stream.speed1; }
            set
            {
                // The ushort cast truncates values above 65535, so 65540 becomes 4. An unchanged
                // value leaves newTaskID alone.
                if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.stream.speed1 = (ushort)value;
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
            // Case-insensitive parse; an unknown name or a non-string parameter throws.
            MC_StreamPageCmd mC_StreamPageCmd = (MC_StreamPageCmd)System.Enum.Parse(typeof(MC_StreamPageCmd), (string)parameter, true);
            switch (mC_StreamPageCmd)
            {
                case MC_StreamPageCmd.OPEN:
                    // The thread is created only once, on the first OPEN.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.STREAM;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MC_StreamPageCmd.CLOSE:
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
                // Literal 5 at position 3. Speed is written low byte first: 256 (0x0100) gives
                // 0x00 at position 4 and 0x01 at position 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((ushort)this.StreamSpeed & 0xff);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((ushort)this.StreamSpeed >> 8);

                // The address moves after the slot is filled and wraps from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
