/*
 * Backs an About page with bindable contact numbers, a battery-level string and a navigation flag,
 * each raising change notifications through the base view model. Loading the page runs the OPEN
 * page command. That command starts two low-priority background threads once and releases them
 * through two ManualResetEvents. While released, one thread writes two bytes into the connected
 * device's circular send buffer every 1.5 seconds, and the other holds the three group-number
 * properties at fixed values. Unloading resets both events so the threads block until the page
 * opens again, but the threads stay alive.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using RenraDex.Utility;
using RenraDex.Helpers;
using System.Windows.Input;



namespace RenraDex.Keyboard.IFD68
{
    public class AboutViewModel : ViewModelBase
    {
        private static AboutViewModel _instance;

        public AboutViewModel()
        {
        }

        /// <summary>
        /// The first read creates the instance. The setter can replace it, and a new one is created
        /// only if null was set.
        /// </summary>
        public static AboutViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AboutViewModel();
                }
                return _instance;
            }
            set { _instance = value; }


        }
        private uint qq_num;

        private uint group_num;

        private uint group_num2;

        private uint group_num3;

        private bool isNaviEnabled = true;

        public bool IsNaviEnabled
        {
            get
            {
                return this.isNaviEnabled;
            }
            set
            {
                this.isNaviEnabled = value;
                base.OnPropertyChanged("IsNaviEnabled");
            }
        }


        #region check bat_level
        private string bat_Level = "";
        public string Bat_Level
        {
            get
            {
                return bat_Level;
            }
            set
            {
                bat_Level = value;
                base.OnPropertyChanged("Bat_Level");
            }
        }
        #endregion

        #region QQ群号
        public uint Group_Num
        {
            get
            {
                return this.group_num;
            }
            set
            {
                this.group_num = value;
                base.OnPropertyChanged("Group_Num");
            }
        }
        public uint Group_Num2
        {
            get
            {
                return this.group_num2;
            }
            set
            {
                this.group_num2 = value;
                base.OnPropertyChanged("Group_Num2");
            }
        }
        public uint Group_Num3
        {
            get
            {
                return this.group_num3;
            }
            set
            {
                this.group_num3 = value;
                base.OnPropertyChanged("Group_Num3");
            }
        }
        #endregion

        public uint QQ_Num
        {
            get
            {
                return this.qq_num;
            }
            set
            {
                this.qq_num = value;
                base.OnPropertyChanged("QQ_Num");
            }
        }

        /// <summary>
        /// Loading goes through the page command, so the OPEN branch below handles the thread
        /// start-up.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            base.PageCmd.Execute(AboutPageCmd.OPEN.ToString());
        }

        /// <summary>
        /// Resetting both events makes each loop block at its next WaitOne. A pass that is already
        /// past WaitOne still finishes.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            batLevelEventWaitHandle.Reset();
            eventBatLevelLoopRun.Reset();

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

        /// <summary>
        /// 窗口加载完成后，初始化电池状态检测句柄 和 后台电池状态检测线程
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "open" also matches. A string that names no AboutPageCmd
            // value makes Enum.Parse throw.
            AboutPageCmd cmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case AboutPageCmd.OPEN:
                    // Threads are created only on the first open. Later opens just set the events
                    // again to resume the existing loops.
                    if (BatLevelThread == null)
                        BatLevelInit();
                    eventBatLevelLoopRun.Set();

                    if (GroupNumThread == null)
                        GroupNumInit();
                    batLevelEventWaitHandle.Set();

                    IsEnabled = true;

                    break;
            }
        }

        #region 获取键盘电池状态
        Thread BatLevelThread;
        ManualResetEvent eventBatLevelLoopRun = new ManualResetEvent(false);

        /// <summary>
        /// Lowest priority and IsBackground mean this thread never keeps the process alive when the
        /// application exits.
        /// </summary>
        public void BatLevelInit()
        {
            BatLevelThread = new Thread(BatLevelLoopRun);
            BatLevelThread.Priority = System.Threading.ThreadPriority.Lowest;
            BatLevelThread.IsBackground = true;
            BatLevelThread.Start();
        }

        private void BatLevelLoopRun()
        {
            do
            {
                // This blocks while the page is unloaded. Once set, the event stays signaled, so
                // the loop repeats every 1.5 seconds.
                eventBatLevelLoopRun.WaitOne();
                // An index of -1 means no connection. In that case the pass writes nothing and
                // only sleeps.
                var idx = NavigationViewModel.Instance.conn_index;
                if (idx != -1)
                {
                    // Each row of data is one outgoing entry. Its first two bytes are filled at
                    // writeAddr, and then writeAddr advances.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 8;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 177;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    // Wrapping the write index uses the buffer as a 512-slot ring: for example,
                    // 511 becomes 512 and then 0.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                Thread.Sleep(1500);

            }
            while (true);
        }
        #endregion


        Thread GroupNumThread;
        ManualResetEvent batLevelEventWaitHandle = new ManualResetEvent(false);
        private void GroupNumInit()
        {
            GroupNumThread = new Thread(GroupNumThreadLoopRun);
            GroupNumThread.Priority = System.Threading.ThreadPriority.Lowest;
            GroupNumThread.IsBackground = true;
            GroupNumThread.Start();
        }


        private void GroupNumThreadLoopRun()
        {
            do
            {

                // This loop is gated by its own event, which is set and reset together with the
                // battery loop's event on open and unload.
                batLevelEventWaitHandle.WaitOne();

                // Assigning only on a mismatch means OnPropertyChanged fires on the first pass,
                // and after that only when something else has changed the value.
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


                // The short sleep keeps the check cheap while the page is open.
                Thread.Sleep(123);
            }
            while (true);
        }

    }
}
