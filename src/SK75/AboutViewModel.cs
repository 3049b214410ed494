/*
 * Drives an information page that shows the wireless G24 address and channel and, while the page
 * is open, keeps background loops queuing reports into the connected device's send ring. Opening
 * the page starts a battery-query thread and a text-refresh thread, each only once, and calls
 * PageThreadInit(30) when no page thread exists. It then sets the events that let the loops run.
 * Unloading resets those events, so the threads park at their next wait instead of ending. Both
 * report writers hold the static _sendLock while they fill a slot and advance writeAddr, which
 * wraps at 512.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.SK75
{
    public class AboutViewModel : ViewModelBase
    {
        //恒定实例
        private static AboutViewModel Instance_reg;
        public AboutViewModel()
        {
        }
        /// <summary>
        /// Creates the shared instance on first read; the setter lets callers replace it, and later
        /// reads return whatever was stored.
        /// </summary>
        public static AboutViewModel Instance
        {
            get
            {
                if (Instance_reg == null)
                    Instance_reg = new AboutViewModel();
                return AboutViewModel.Instance_reg;
            }
            set { AboutViewModel.Instance_reg = value; }
        }

        //导航是否可用
        bool is_naviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return is_naviEnabled; }
            set { is_naviEnabled = value; OnPropertyChanged("IsNaviEnabled"); }
        }

        //G24名称
        public string G24ID
        {
            // Formats the G24 address as uppercase hex without padding, so an address of 0x0A2B
            // shows as "A2B"; COPY_ID puts this same text on the clipboard.
            get { return NavigationViewModel.Instance.g24.addr.ToString("X"); }
        }
        //其他数据显示
        public byte G24_Channel
        {
            get { return NavigationViewModel.Instance.g24.channel; }
            set 
            {
                // Writes straight into the G24 record held by NavigationViewModel and bumps
                // newTaskID only when the channel actually changes, so assigning the current value
                // does nothing; no property-change notification is raised here.
                if (NavigationViewModel.Instance.g24.channel != value)
                {
                    NavigationViewModel.Instance.g24.channel = value;
                    newTaskID++;
                }
            }
        }
        string bat_level = "";
        public string Bat_Level
        {
            get { return bat_level; }
            set { bat_level = value; OnPropertyChanged("Bat_Level"); }
        }
        uint group_num = 0;
        public uint Group_Num
        {
            get { return group_num; }
            set { group_num = value; OnPropertyChanged("Group_Num"); }
        }
        uint group_num2 = 0;
        public uint Group_Num2
        {
            get { return group_num2; }
            set { group_num2 = value; OnPropertyChanged("Group_Num2"); }
        }
        uint group_num3 = 0;
        public uint Group_Num3
        {
            get { return group_num3; }
            set { group_num3 = value; OnPropertyChanged("Group_Num3"); }
        }
        uint qq_num = 0;
        public uint QQ_Num
        {
            get { return qq_num; }
            set { qq_num = value; OnPropertyChanged("QQ_Num"); }
        }

        #region override
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Resetting both events parks the battery and text threads at their next WaitOne; the
            // threads stay alive, so the next OPEN only has to set the events again.
            jbo_thread_end_event.Reset();
            thread_start_event.Reset();
            if (CurPage != null)
            {
                CurPage = null;
            }
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;//按键辅助设定
        }
        
        //针对parameter进行处理：页面跳转导向
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an AboutPageCmd member, matched ignoring case;
            // any other value makes the cast or Enum.Parse throw.
            AboutPageCmd type = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);
            switch (type)
            {
                case AboutPageCmd.OPEN:
                    // The null checks keep repeated OPENs from starting a second copy of each
                    // thread; after the first OPEN only the Set calls matter.
                    if (batLevel_thread == null)    //绑定电池信息获取线程
                        BatLevelInit();
                    thread_start_event.Set();
                    if (tPage == null)      //加一个持续发送指令线程
                        PageThreadInit(30);
                    mre.Set();
                    if (group_thread == null)       //绑定文字线程
                        GroupInfoInit();
                    jbo_thread_end_event.Set();
                    IsEnabled = true;
                    break;
                case AboutPageCmd.CLOSE:
                    break;
                case AboutPageCmd.COPY_ID:  //复制G24
                    Clipboard.SetDataObject(G24ID);
                    break;
            }
        }

        Thread batLevel_thread = null;
        ManualResetEvent thread_start_event = new ManualResetEvent(false);
        private static readonly object _sendLock = new object();
        /// <summary>
        /// Runs the battery-query loop on a lowest-priority background thread, so it never keeps
        /// the process alive; the loop does nothing until thread_start_event is set.
        /// </summary>
        public void BatLevelInit()
        {
            batLevel_thread = new Thread(new ThreadStart(BatLevelThread));
            batLevel_thread.Priority = ThreadPriority.Lowest;
            batLevel_thread.IsBackground = true;
            batLevel_thread.Start();
        }

        Thread group_thread = null;
        ManualResetEvent jbo_thread_end_event = new ManualResetEvent(false);
        private void GroupInfoInit()
        {
            group_thread = new Thread(new ThreadStart(GroupThread));
            group_thread.Priority = ThreadPriority.Lowest;
            group_thread.IsBackground = true;
            group_thread.Start();
        }

        /// <summary>
        /// Queues one channel report (0x08, 0x0f, then the current G24_Channel) into the next
        /// send-ring slot, and queues nothing while conn_index is -1. Example: slot 511 is filled,
        /// then 512 % 512 wraps writeAddr to 0.
        /// </summary>
        public override void PageThread_Proc()
        {
            lock (_sendLock)
            {
                var idx = NavigationViewModel.Instance.conn_index;
                if (idx != -1)
                {
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 0x0f;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 2] = G24_Channel;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
            }
        }

        private void BatLevelThread()
        {
            while (true)
            {
                // Blocks here while the page is unloaded; once the event is set, it queues a 0x08,
                // 0xb1 report every 1.5 s under the same lock as PageThread_Proc.
                thread_start_event.WaitOne();
                // conn_index is read once, so a disconnect during the writes cannot index
                // fastConnList with -1.
                lock (_sendLock)
                {
                    var idx = NavigationViewModel.Instance.conn_index;
                    if (idx != -1)
                    {
                        NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 0x08;
                        NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 0xb1;
                        NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                    }
                }
                Thread.Sleep(1500);//每1.5s获取一次
            }
        }

        private void GroupThread()
        {
            while (true)
            {
                // While the page is open, this reapplies the three fixed group values every 123
                // ms. The inequality checks mean a change notification is raised only when a value
                // differs, so after the first pass nothing is raised unless another writer changes
                // one.
                jbo_thread_end_event.WaitOne();
                if (Group_Num != 233721336)
                    Group_Num = 233721336;
                if (Group_Num2 != 100378802)
                    Group_Num2 = 100378802;
                if (Group_Num3 != 976205790)
                    Group_Num3 = 976205790;
                Thread.Sleep(123);
            }
        }
        #endregion
    }
}
