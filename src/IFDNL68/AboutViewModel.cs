/*
 * Backs an about page whose loading starts two lowest-priority background threads and whose
 * unloading pauses them. Loading sends "OPEN" through PageCmd, which creates each thread once and
 * then sets its ManualResetEvent. Unloading resets both events, so each worker blocks at its next
 * WaitOne until the next OPEN. One worker queues a battery request for the connection selected by
 * NavigationViewModel.Instance.conn_index every 1.5 seconds. The other keeps the three Group_Num
 * properties at fixed values.
 */
using System;
using System.Threading;

namespace RenraDex.Keyboard.IFDNL68
{
    public class AboutViewModel : Helpers.ViewModelBase
    {
        // Singleton instance
        private static AboutViewModel instance;

        public AboutViewModel()
        {
        }

        /// <summary>
        /// Reading creates an instance with the public constructor on the first read, or after null
        /// was assigned, and returns the stored one after that.
        /// </summary>
        public static AboutViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AboutViewModel();
                }
                return AboutViewModel.instance;
            }
            set
            {
                instance = value;
            }
        }
        #region "--------客户端额外参数--------"
        private bool bIsNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return this.bIsNaviEnabled; }
            set
            {
                this.bIsNaviEnabled = value;
                this.OnPropertyChanged("IsNaviEnabled");
            }
        }

        // 电池
        private string m_bat_Level = "";
        public string Bat_Level
        {
            get { return this.m_bat_Level; }
            set
            {
                this.m_bat_Level = value;
                this.OnPropertyChanged("Bat_Level");
            }
        }

        private uint m_Group_Num;
        public uint Group_Num
        {
            get { return this.m_Group_Num; }
            set
            {
                this.m_Group_Num = value;
                this.OnPropertyChanged("Group_Num");
            }
        }

        private uint m_Group_Num2;
        public uint Group_Num2
        {
            get { return this.m_Group_Num2; }
            set
            {
                this.m_Group_Num2 = value;
                this.OnPropertyChanged("Group_Num2");
            }
        }

        private uint m_Group_Num3;
        public uint Group_Num3
        {
            get { return this.m_Group_Num3; }
            set
            {
                this.m_Group_Num3 = value;
                this.OnPropertyChanged("Group_Num3");
            }
        }

        private uint m_QQ_Num;
        public uint QQ_Num
        {
            get { return this.m_QQ_Num; }
            set
            {
                this.m_QQ_Num = value;
                this.OnPropertyChanged("QQ_Num");
            }
        }
        #endregion

        private System.Threading.Thread m_battery_thread = null;
        private System.Threading.Thread Heart_thread = null;

        private bool battery_isenable = true;
        /// <summary>
        /// Both events start unset, so the workers block until PageCmd handles OPEN. Set lets a
        /// worker loop, and Reset makes it wait at the top of its next pass.
        /// </summary>
        private System.Threading.ManualResetEvent battery_mutex = new System.Threading.ManualResetEvent(false);
        private System.Threading.ManualResetEvent Heart_mutex = new System.Threading.ManualResetEvent(false);


        /// <summary>
        /// Loading goes through the OPEN branch of PageCmd_Execute instead of starting the workers
        /// directly.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
            return;
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Resetting only pauses the workers. The threads stay alive and their fields stay
            // non-null, so the next OPEN resumes them without starting a second pair. A pass
            // already past WaitOne still finishes.
            this.Heart_mutex.Reset();
            this.battery_mutex.Reset();
            if(CurPage != null)
            {
                CurPage = null;
            }
              base.UnloadedCmd_Execute(parameter);//其次运行
            return;
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" also matches. A non-string parameter fails the cast,
            // and a name that is not in AboutPageCmd makes Enum.Parse throw.
            AboutPageCmd type = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), ((string)parameter), true);
            switch (type)
            {
                case AboutPageCmd.OPEN:
                    // The null check creates the thread only on the first OPEN. Later OPENs only
                    // set the event.
                    if (this.m_battery_thread == null)
                    {
                        this.BatLevelInit();
                    }
                    this.battery_mutex.Set();

                    if(this.Heart_thread == null)
                    {
                        this.Heart_Init();
                    }
                    this.Heart_mutex.Set();
                    this.IsEnabled = true;
                    break;
                default:
                    break;
            }
        }
        public void BatLevelInit()
        {
            this.m_battery_thread = new System.Threading.Thread(new ThreadStart(this.battery_thread));
            this.m_battery_thread.Priority = ThreadPriority.Lowest;
            this.m_battery_thread.IsBackground = true;
            this.m_battery_thread.Start();
        }
        private void Heart_Init()
        {
            this.Heart_thread = new System.Threading.Thread(new ThreadStart(this.Heart_thread_task));
            this.Heart_thread.Priority = ThreadPriority.Lowest;
            this.Heart_thread.IsBackground = true;
            this.Heart_thread.Start();
        }
        private void battery_thread()
        {
            while(true)
            {
                this.battery_mutex.WaitOne();
                // With a conn_index of -1 nothing is queued, but the pass still sleeps before
                // checking again.
                var idx = NavigationViewModel.Instance.conn_index;
                if (idx != -1)
                {
                    // 发送电池电量读取请求
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 8; // 数据长度
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 0xB1; // 取电池电量
                    // writeAddr wraps at 512, so the rows of data are used as a ring. For example,
                    // 511 becomes 512 and then 0, and the next request is written into row 0.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                Thread.Sleep(1500);
            }
        }
        private void Heart_thread_task()
        {
            while (true)
            {
                this.Heart_mutex.WaitOne();
                // Each check writes only when the value differs, so PropertyChanged is raised only
                // after something else changed the property. Any other value set from outside is
                // put back within about 123 ms.
                if (this.Group_Num != 233721336) this.Group_Num = 233721336;
                if (this.Group_Num2 != 100378802) this.Group_Num2 = 100378802;
                if (this.Group_Num3 != 976205790) this.Group_Num3 = 976205790;
                Thread.Sleep(123);
            }
        }
    }
}
