/*
 * Builds one lighting-configuration report for a keyboard effect and queues it in the send buffer
 * of the connected device. StreamSpeed is the only setting, and it is stored in
 * NavigationViewModel.Instance.mixCircle.apmStream rather than in this object. PageCmd OPEN starts
 * the page thread the first time, sets mre, sets MC_Mode to APM_STREAM and enables the page. CLOSE
 * resets mre and disables the page. Each PageThread_Proc call writes one row of a 512-slot ring
 * buffer that carries effect number 2.
 */
using System;
using System.Windows;

namespace RenraDex.Keyboard.IFDNL68
{
    public class MC_ApmStreamViewModel : Helpers.ViewModelBase
    {
        private static MC_ApmStreamViewModel _instance;
        /// <summary>
        /// The shared instance is created on the first read. The setter replaces it for every later
        /// caller.
        /// </summary>
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                return _instance ?? (_instance = new MC_ApmStreamViewModel());
            }
            set
            {
                _instance = value;
            }
        }
        /// <summary>
        /// The value is stored as a UInt16, so in the default unchecked context 70000 becomes 4464.
        /// newTaskID moves only on a real change.
        /// </summary>
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apmStream.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (UInt16)value;
                    newTaskID++;  //代表任务更新
                }
            }
        }
        

        /// <summary>
        /// Runs the command named by string-table entry 16800 through PageCmd, so that entry must
        /// be an MC_ApmStreamPageCmd name.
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
            // Parsing ignores case. A non-string parameter fails the cast, and an unknown name
            // makes Enum.Parse throw.
            MC_ApmStreamPageCmd pageCmd = (MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MC_ApmStreamPageCmd.OPEN:
                    {
                        // The page thread is created only once. Reopening the page only sets mre
                        // again.
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_STREAM;  //设置GB当前模式为灯效2组合.
                        newTaskID++;  //代表任务更新.
                        IsEnabled = true;
                    }
                    break;
                case MC_ApmStreamPageCmd.CLOSE:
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
            // Nothing is queued while conn_index is -1, because that is not a valid fastConnList
            // index.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xb;//配置灯光
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 2;//灯效1-0保留
                // Speed is sent little-endian in bytes 4 and 5: 300 gives 44 and then 1. Byte 3
                // holds effect number 2, and byte 2 is not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr)++;  //全局指针后移
                // After slot 511 the write position wraps to 0, and that slot is used for the next
                // report.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;  //环形缓冲区
            }
        }
    }
}
