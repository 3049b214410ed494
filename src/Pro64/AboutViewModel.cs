/*
 * Backs an about page with a singleton view model that runs two background polling loops, each
 * gated by a manual-reset event. Loading the page runs the OPEN page command. That command starts
 * each worker thread once and signals its event, and unloading resets both events so the loops
 * block again. One loop queues a two-byte command into the connected device's send ring buffer
 * every 1.5 seconds. The other keeps three group numbers at fixed values and raises change
 * notifications only when a value differs.
 */
namespace RenraDex.Keyboard.Pro64
{
    using RenraDex.Helpers;
    using System;
    using System.Threading;

    public class AboutViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared through Instance; it is created on the first read unless a caller has assigned
        /// one.
        /// </summary>
        private static AboutViewModel instance;

        private bool isNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return isNaviEnabled; }
            set
            {
                isNaviEnabled = value;
                // The string must match the property name exactly, or bindings on it will not
                // refresh.
                OnPropertyChanged("IsNaviEnabled");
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

        private uint group_num;

        public uint Group_Num
        {
            get { return group_num; }
            set
            {
                group_num = value;
                OnPropertyChanged("Group_Num");
            }
        }

        private uint group_num2;

        public uint Group_Num2
        {
            get { return group_num2; }
            set
            {
                group_num2 = value;
                OnPropertyChanged("Group_Num2");
            }
        }

        private uint group_num3;

        public uint Group_Num3
        {
            get { return group_num3; }
            set
            {
                group_num3 = value;
                OnPropertyChanged("Group_Num3");
            }
        }
        private uint qq_num;

        public uint QQ_Num
        {
            get { return qq_num; }
            set
            {
                qq_num = value;
                OnPropertyChanged("QQ_Num");
            }
        }
        /// <summary>
        /// These events are manual-reset, so once set, every WaitOne passes until Reset is called;
        /// the loops keep repeating rather than running once per open.
        /// </summary>
        ManualResetEvent batLevelEvent = new ManualResetEvent(false);
        ManualResetEvent groupNumEvent = new ManualResetEvent(false);

        /// <summary>
        /// This is null until the first OPEN, and that check is what starts each worker thread only
        /// once per instance.
        /// </summary>
        Thread batLevelThread;
        Thread groupNum;

        public AboutViewModel()
        {
        }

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

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading is expressed as the OPEN page command rather than starting the workers
            // directly.
            PageCmd.Execute(AboutPageCmd.OPEN.ToString());
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Resetting makes each loop block at its next WaitOne; an iteration already past the
            // wait still finishes, including its sleep.
            groupNumEvent.Reset();
            batLevelEvent.Reset();

            if (CurPage != null)
            {
                CurPage = null;
            }

            base.UnloadedCmd_Execute(parameter);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" also matches; a string naming no AboutPageCmd member
            // makes Enum.Parse throw, and a non-string parameter fails the cast.
            if ((AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true) == AboutPageCmd.OPEN)
            {
                if (batLevelThread == null)
                {
                    BatLevelInit();
                }
                //trigger start
                batLevelEvent.Set();

                if (groupNum == null)
                {
                    GroupNumInit();
                }
                //trigger start
                groupNumEvent.Set();

                IsEnabled = true;
            }
        }

        /// <summary>
        /// 更新电量方法
        /// </summary>
        public void BatLevelInit()
        {
            batLevelThread = new Thread(SendCmdPro);
            batLevelThread.Priority = ThreadPriority.Lowest;
            // As a background thread, this never-ending loop does not keep the process alive at
            // exit.
            batLevelThread.IsBackground = true;
            batLevelThread.Start();
        }

        private void GroupNumInit()
        {
            groupNum = new Thread(GetGroupNum);
            groupNum.Priority = ThreadPriority.Lowest;
            groupNum.IsBackground = true;
            groupNum.Start();
        }

        private void SendCmdPro()
        {
            while (true)
            {
                //wait trigger
                batLevelEvent.WaitOne();

                var connIndex = NavigationViewModel.Instance.conn_index;
                // With index -1 nothing is queued and the loop only sleeps before waiting again.
                if (connIndex != -1)
                {
                    // The two command bytes go into the first two columns of row writeAddr of the
                    // selected connection's send buffer.
                    NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 1] = 0xb1;
                    NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr++;
                    // This wraps the write position over 512 rows, e.g. 511 becomes 512 and then
                    // 0, so the buffer is reused as a ring.
                    NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr %= 512;
                }

                Thread.Sleep(1500);
            }
        }

        private void GetGroupNum()
        {
            while (true)
            {
                //wait trigger
                groupNumEvent.WaitOne();

                // Comparing first means OnPropertyChanged fires only when a value actually
                // changes, not on every 123 ms pass.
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
