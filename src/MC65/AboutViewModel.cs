/*
 * Backs the About page: it shows the dongle address and channel, the battery level and fixed group
 * numbers, and keeps traffic to the connected keyboard going while the page is open. Opening the
 * page starts two low-priority background loops and the base-class page thread once, then signals
 * them. Closing the page resets their events, so the loops block at their next wait instead of
 * ending. Device traffic is written as rows into the connection's 512-row sendBuf ring. The two
 * writers in this class share sendLock, so one writer's row and its writeAddr advance are not
 * interleaved with the other's.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.MC65 
{
    public class AboutViewModel : Helpers.ViewModelBase
    {
        #region--------Instance--------
        /// <summary>
        /// per-instance
        /// </summary>
        private static AboutViewModel instance = null;
        /// <summary>
        /// 构造函数，初始化实例
        /// </summary>
        public AboutViewModel()
        {

        }
        /// <summary>
        /// Lazily created singleton. The setter can replace it, and the public constructor still
        /// allows separate instances.
        /// </summary>
        public static AboutViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AboutViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        #endregion

        /// <summary>
        /// Each loop thread is created once, on the first OPEN, and then runs for the life of the
        /// process. As background threads they do not keep the process alive at exit.
        /// </summary>
        private Thread thr_Timer8_1;
        private Thread thr_Timer8_2;
        /// <summary>
        /// These are the gates for the two loops: Set on OPEN lets a loop run, and Reset on unload
        /// parks it at WaitOne. Both start unsignalled, so neither loop does anything before the
        /// first OPEN.
        /// </summary>
        private ManualResetEvent evnt_Timer60s_1 = new ManualResetEvent(false);
        private ManualResetEvent evnt_Timer60s_2 = new ManualResetEvent(false);
        /// <summary>
        /// Static, so every instance serialises its ring writes on this one lock.
        /// </summary>
        private static readonly object sendLock = new object();

        private bool isNaviEnabled = true;

        public bool IsNaviEnabled 
        {
            get { return isNaviEnabled; }
            set 
            {
                isNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }

        public string G24ID
        {
            get 
            {
                // Formats the dongle address as at least eight upper-case hex digits, zero-padded;
                // an addr of 0x1A2B reads as "00001A2B".
                return NavigationViewModel.Instance.g24.addr.ToString("X8");
            }
        }

        public byte G24_Channel
        {
            get { return NavigationViewModel.Instance.g24.channel; }
            set 
            {
                // The value is written and newTaskID bumped only on a real change, so setting the
                // same channel again does nothing.
                if (NavigationViewModel.Instance.g24.channel != value)
                {
                    NavigationViewModel.Instance.g24.channel = value;
                    newTaskID++;
                }
            }
        }

        private string bat_level = "";
        public string Bat_Level
        {
            get { return bat_level; }
            set
            {
                bat_level = value;
                OnPropertyChanged("Bat_Level");
            }
        }

        private UInt32 group_num;
        public UInt32 Group_Num
        {
            get { return group_num; }
            set
            {
                group_num = value;
                OnPropertyChanged("Group_Num");
                
            }
        }

        private UInt32 group_num2;
        public UInt32 Group_Num2
        {
            get { return group_num2; }
            set
            {
                group_num2 = value;
                OnPropertyChanged("Group_Num2");
            }
        }

        private UInt32 group_num3;
        public UInt32 Group_Num3
        {
            get { return group_num3; }
            set
            {
                group_num3 = value;
                OnPropertyChanged("Group_Num3");
            }
        }

        private UInt32 qq_num;
        public UInt32 QQ_Num
        {
            get { return qq_num; }
            set 
            {
                qq_num = value;
                OnPropertyChanged("QQ_Num");
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Routes page load through the same OPEN branch as the page command.
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Parks both loops at their next WaitOne. The threads stay alive and resume on the
            // next OPEN.
            evnt_Timer60s_1.Reset();
            evnt_Timer60s_2.Reset();
            if (CurPage != null)
            {
                CurPage = null;
            }
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "open" also works. A name not in AboutPageCmd makes
            // Enum.Parse throw, and a non-string parameter fails the cast.
            AboutPageCmd aboutCmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);
            switch (aboutCmd)
            {
                case AboutPageCmd.OPEN:
                    {
                        // Null checks make reopening the page reuse the running loops and only
                        // re-signal them.
                        if (thr_Timer8_1 == null)
                            BatLevelInit();
                        evnt_Timer60s_1.Set();

                        if (tPage == null)
                        {
                            // The base page thread is started once with 30, then mre is set so it
                            // runs.
                            PageThreadInit(30);
                        }
                        mre.Set();
                        if (thr_Timer8_2 == null)
                            Timer60sInit();
                        evnt_Timer60s_2.Set();

                        IsEnabled = true;
                    }
                    break;
                case AboutPageCmd.COPY_ID:
                    {
                        // Copies the same hex text that G24ID displays.
                        Clipboard.SetDataObject(G24ID);
                    }
                    break;
                case AboutPageCmd.LAG_TEST:
                    {
                        NavigationViewModel.Instance.LAG_TEST_CMD();
                    }
                    break;
                default:
                    break;
            }
        }

        public void BatLevelInit()
        {
            thr_Timer8_1 = new Thread(thrProc_Timer60s_1);
            thr_Timer8_1.Priority = ThreadPriority.Lowest;
            thr_Timer8_1.IsBackground = true;
            thr_Timer8_1.Start();
        }

        private void Timer60sInit()
        {
            thr_Timer8_2 = new Thread(thrProc_Timer60s_2);
            thr_Timer8_2.Priority = ThreadPriority.Lowest;
            thr_Timer8_2.IsBackground = true;
            thr_Timer8_2.Start();
        }

        public override void PageThread_Proc()
        {
            // Queues one row with 8 and 0x0f in bytes 0 and 1 and the current channel in byte 2,
            // then advances writeAddr around the ring: 511 wraps to 0. Nothing is queued while
            // conn_index is -1.
            lock (sendLock)
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0f;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = G24_Channel;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        void thrProc_Timer60s_1()
        {
            while (true)
            {
                evnt_Timer60s_1.WaitOne();
                // conn_index is read once per pass, so every access in the pass uses the same list
                // entry.
                var idx = NavigationViewModel.Instance.conn_index;
                lock (sendLock)
                if (idx != -1)
                {
                    // Each pass queues a row with 8 and 0xb1 in bytes 0 and 1, then wraps
                    // writeAddr modulo 512.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 8;

                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 0xb1;

                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                // This pause sets the rate: at most one such row every 1.5 s while the page is
                // open.
                Thread.Sleep(1500);
            }
        }
        void thrProc_Timer60s_2()
        {
            while (true)
            {
                evnt_Timer60s_2.WaitOne();
                // Re-asserts fixed constants every 123 ms while the page is open. Comparing first
                // means OnPropertyChanged fires only when a value was changed from elsewhere.
                if (Group_Num != 233721336)
                {
                    Group_Num = 233721336;
                }
                if (Group_Num2 != 100378802)
                {
                    Group_Num2 = 100378802;
                }
                if (Group_Num3 != 976205790)
                {
                    Group_Num3 = 976205790;
                }
                Thread.Sleep(123);
            }
        }
    }
}
