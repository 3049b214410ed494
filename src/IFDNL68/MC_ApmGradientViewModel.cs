/*
 * Builds one lighting-configuration report for a single keyboard effect and queues it in the send
 * buffer of the connected device. Its only setting, StreamSpeed, is stored in
 * NavigationViewModel.Instance.mixCircle.apmGradient, so the view model keeps no setting of its
 * own apart from the singleton. PageCmd OPEN starts the base page thread the first time, sets mre,
 * switches NavigationViewModel's MC_Mode to APM_GRADIENT and enables the page. CLOSE resets mre
 * and disables the page. Each PageThread_Proc call fills exactly one row of a 512-slot ring
 * buffer.
 */
using System;
using System.Windows;

namespace RenraDex.Keyboard.IFDNL68
{
    public class MC_ApmGradientViewModel : Helpers.ViewModelBase
    {
        private static MC_ApmGradientViewModel _instance;
        /// <summary>
        /// The shared instance is created on the first read. Assigning Instance replaces it for
        /// every later reader.
        /// </summary>
        public static MC_ApmGradientViewModel Instance
        {
            get
            {
                return _instance ?? (_instance = new MC_ApmGradientViewModel());
            }
            set
            {
                _instance = value;
            }
        }
        /// <summary>
        /// The value is stored as a UInt16, so in the default unchecked context 70000 would be kept
        /// as 4464. newTaskID moves only when the stored value actually changes.
        /// </summary>
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apmGradient.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (UInt16)value;
                    newTaskID++;  //代表任务更新
                }
            }
        }
        /// <summary>
        /// Runs the command named by string-table entry 16800 through PageCmd, so that entry must
        /// parse as an MC_ApmGradientPageCmd member.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(StringTable.Get(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A non-string parameter fails the cast, and a name that is not
            // a member makes Enum.Parse throw.
            MC_ApmGradientPageCmd pageCmd = (MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    {
                        // The page thread is created only once. Reopening the page only sets mre
                        // again.
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_GRADIENT;  //设置GB当前模式为灯效1组合.
                        newTaskID++;  //代表任务更新.
                        IsEnabled = true;
                    }
                    break;
                case MC_ApmGradientPageCmd.CLOSE:
                    {
                        mre.Reset();  //置零环境事件
                        IsEnabled = false;
                    }
                    break;
                default:
                    break;

            }

        }
        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1, because -1 is not a valid index into
            // fastConnList.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xb;//配置灯光
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 1;//灯效1-0保留
                // Speed is sent little-endian in bytes 4 and 5: a speed of 300 gives 44 in byte 4
                // and 1 in byte 5. Byte 3 carries this page's effect number, 1, and byte 2 is not
                // written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr)++;  //全局指针后移
                // After slot 511 the write position wraps to 0, and the next report reuses that
                // slot.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;  //环形缓冲区
            }
        }
    }
}
