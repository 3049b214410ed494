/*
 * Holds the apmGradient speed setting and streams it to the connected device. StreamSpeed reads
 * and writes NavigationViewModel.Instance.mixCircle.apmGradient.speed1 directly and bumps
 * newTaskID on a real change. OPEN starts the page thread once, sets mre, switches MC_Mode to
 * APM_GRADIENT and enables the page; CLOSE resets mre and disables it. PageThread_Proc writes one
 * row into the active connection's send buffer and advances that buffer's write pointer.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.MC65
{
    /// <summary>
    /// 长灯效果 渐变 ViewModel
    /// </summary>
    public class MC_ApmGradientViewModel : ViewModelBase
    {
        /// <summary>
        /// Built on first read; the setter can replace it, and assigning null makes the next read
        /// build a new one.
        /// </summary>
        private static MC_ApmGradientViewModel instance = null;
        public static MC_ApmGradientViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MC_ApmGradientViewModel();
                return instance;
            }
            set { MC_ApmGradientViewModel.instance = value; }
        }

        public int StreamSpeed                                   //速度
        {
            get => NavigationViewModel.Instance.mixCircle.apmGradient.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                     // This is cast to ushort, so in the default unchecked context only the low 16
                     // bits are kept; newTaskID moves only when the stored value differs.
                     NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (ushort)value;
                    this.newTaskID++;
                }
            }
        }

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
            // The parse ignores case; a non-string parameter or an unknown name throws.
            MC_ApmGradientPageCmd pageCmd = (MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (String)parameter, true);
            switch (pageCmd)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    // The thread is created once; later OPENs only set mre again and re-mark the
                    // mode.
                    if (this.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();                                     //设置标志位，加快页面响应时间
                    NavigationViewModel.Instance.MC_Mode = (ushort)MC_MODE_CMD.APM_GRADIENT;
                    this.newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MC_ApmGradientPageCmd.CLOSE:
                    // Only mre and IsEnabled change here; MC_Mode and the stored speed stay as
                    // they are.
                    this.mre.Reset();                                   //重置标志位
                    this.IsEnabled = false;                         
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()//线程中要一直做的事
        {
            if (NavigationViewModel.Instance.conn_index != -1)//有已连接设备
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.MC;
                // Unlike the MB wv packet, the mode goes in byte 3, and byte 2 keeps whatever that
                // row held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.APM_GRADIENT;
                // A speed of 1000 is written as byte 4 = 232 and byte 5 = 3, low byte first.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.StreamSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((this.StreamSpeed) >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;       //自己写，自己移动写指针
                // Wraps the ring of 512 rows, so row 511 advances to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
