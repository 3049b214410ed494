/*
 * Keeps one speed setting for the mixed-circle stream effect and queues it as a single send
 * record. StreamSpeed stores its value in mixCircle.apmStream.speed1 on
 * NavigationViewModel.Instance, so every reader of that object sees the same value, and it bumps
 * the inherited newTaskID only when the value changes. OPEN starts the page thread once, sets mre,
 * selects APM_STREAM as MC_Mode and bumps newTaskID, while CLOSE resets mre and disables the page.
 * PageThread_Proc writes effect code 2 and the speed into the next slot of the 512-slot send ring
 * of the fastConnList entry chosen by conn_index.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Pro21
{
    public class MC_ApmStreamViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance; the public setter lets callers replace it.
        /// </summary>
        private static MC_ApmStreamViewModel _instance;
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MC_ApmStreamViewModel();
                return _instance;
            }
            set { _instance = value; }
        }

        //鼠标流光--速度
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apmStream.speed1; }
            set
            {
                // Writing an equal value leaves newTaskID unchanged, so only real changes are
                // counted.
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    // The cast keeps only the low 16 bits, so in an unchecked context 70000 is
                    // stored as 4464.
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (UInt16)value;//流光，速度
                    newTaskID += 1;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {//加载页面
            // Page load is routed through PageCmd with "OPEN", the same command an explicit open
            // uses.
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        { return true; }
        /// <summary>
        /// The parameter must be a string naming an MC_ApmStreamPageCmd member, matched without
        /// regard to case; a non-string throws InvalidCastException and an unknown name throws
        /// ArgumentException.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            //解析参数
            var arg = (MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true);
            //执行对应命令
            switch (arg)
            {
                case MC_ApmStreamPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so a repeated OPEN reuses the
                    // existing page thread.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_STREAM;//流光模式
                    // newTaskID is bumped on every open as well as on each speed change.
                    newTaskID += 1;
                    IsEnabled = true;
                    break;
                case MC_ApmStreamPageCmd.CLOSE:
                    // CLOSE leaves tPage, MC_Mode and the stored speed as they are; only mre and
                    // IsEnabled change.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // With conn_index at -1 nothing is written and writeAddr stays where it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Every byte of one call goes into the row at the current writeAddr; index 2 and
                // indexes above 5 are not written by this method.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;//长度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;//设置鼠标特效
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 2;//特效
                // The speed goes out low byte first across indexes 4 and 5, so a speed of 300
                // becomes 44 then 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;//参数1
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);//参2
                // The write index wraps after slot 511: 511 advances to 512 and is folded back to
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
