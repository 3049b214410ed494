/*
 * Runs an about page that shows a device ID, a channel, a battery string and three group numbers,
 * and queues small fixed-layout commands into the connected device's send ring. Opening the page
 * starts a battery thread and a group-number thread, each at most once per view model. Both
 * threads wait on manual-reset events: OPEN sets these events and unloading resets them, so the
 * threads pause rather than end. PageThread_Proc is an override that queues the current channel.
 * It and the battery thread take one static lock around their ring writes. All device state is
 * read through NavigationViewModel's singleton.
 */
using RenraDex.Helpers;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.LT64
{
    public class AboutViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance, created on first read; the setter lets callers swap in
        /// another object.
        /// </summary>
        private static AboutViewModel _instance = null;
        /// <summary>
        /// Backs IsNaviEnabled, which starts true and raises a change notification on every set,
        /// even when the value is unchanged.
        /// </summary>
        private bool isNaviEnabled = true;
  
        public AboutViewModel()
        {
        }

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
            set
            {
                _instance = value;
            }
        }

        public bool IsNaviEnabled
        {
            get
            {
                return isNaviEnabled;
            }
            set
            {
                isNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }

        /// <summary>
        /// Formats NavigationViewModel's g24.addr as uppercase hexadecimal with at least two
        /// digits, so 10 becomes "0A". COPY_ID puts this same string on the clipboard.
        /// </summary>
        public string G24ID
        {
            get
            {
                return NavigationViewModel.Instance.g24.addr.ToString("X2");
            }
        }

        /// <summary>
        /// Reads and writes the shared g24.channel directly. newTaskID is bumped only when the
        /// value actually changes, so writing the same channel again does nothing. This setter
        /// raises no change notification.
        /// </summary>
        public byte G24_Channel
        {
            get
            {
                return NavigationViewModel.Instance.g24.channel;
            }
            set
            {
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
            get
            {
                return bat_level;
            }
            set
            {
                bat_level = value;
                OnPropertyChanged("Bat_Level");
            }
        }

        private uint group_num = 0;
        public uint Group_Num
        {
            get
            {
                return group_num;
            }
            set
            {
                group_num = value;
                OnPropertyChanged("Group_Num");
            }
        }

        private uint group_num2 = 0;
        public uint Group_Num2
        {
            get
            {
                return group_num2;
            }
            set
            {
                group_num2 = value;
                OnPropertyChanged("Group_Num2");
            }
        }

        private uint group_num3 = 0;
        public uint Group_Num3
        {
            get
            {
                return group_num3;
            }
            set
            {
                group_num3 = value;
                OnPropertyChanged("Group_Num3");
            }
        }

        private uint qq_num = 0;
        public uint QQ_Num
        {
            get
            {
                return qq_num;
            }
            set
            {
                qq_num = value;
                OnPropertyChanged("QQ_Num");
            }
        }

        /// <summary>
        /// These are gates for bat_thread and about_thread. Once set, each loop keeps running;
        /// after a reset, each blocks at WaitOne at the top of its next pass.
        /// </summary>
        private ManualResetEvent bat_event = new ManualResetEvent(false);
        private ManualResetEvent about_event = new ManualResetEvent(false);
        public override void LoadedCmd_Execute(object parameter)
        {
            // The page reaches OPEN through PageCmd with the enum name, so it takes the same path
            // as a bound command.
            PageCmd.Execute(AboutPageCmd.OPEN.ToString());
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Resetting the gates pauses the worker threads but leaves them alive, so thr_bat and
            // thr_about stay non-null and the next OPEN only sets the gates again.
            about_event.Reset();
            bat_event.Reset();
            if (CurPage != null)
            {
                CurPage = null;
            }
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        private Thread thr_bat = null;
        /// <summary>
        /// This lock is static, so it is shared across instances. It keeps a slot fill and its
        /// writeAddr advance from interleaving between bat_thread and PageThread_Proc.
        /// </summary>
        private static readonly object sendLock = new object();
        private Thread thr_about = null;
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case; a name that is not an AboutPageCmd member throws, and a
            // parameter that is not a string fails the cast.
            AboutPageCmd cmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case AboutPageCmd.OPEN:
                    {
                        // Threads are created only on the first OPEN; later opens just set the
                        // gates again.
                        if (thr_bat == null)
                        {
                            BatLevelInit();
                        }
                        bat_event.Set();
                        if (tPage == null)
                        {
                            // PageThreadInit(30) runs only while tPage is null, and mre is set on
                            // every open.
                            PageThreadInit(30);
                        }
                        mre.Set();
                        if (thr_about == null)
                        {
                            AboutThreadInit();
                        }
                        about_event.Set();
                        IsEnabled = true;
                    }
                    break;
                case AboutPageCmd.COPY_ID:
                    {
                        Clipboard.SetDataObject(G24ID);
                    }
                    break;
                case AboutPageCmd.LAG_TEST:
                    {
                        NavigationViewModel.Instance.LAG_TEST_CMD();
                    }
                    break;
            }
        }

        public void BatLevelInit()
        {
            // Lowest priority and background mode, so this thread never keeps the process alive on
            // exit.
            thr_bat = new Thread(bat_thread);
            thr_bat.Priority = ThreadPriority.Lowest;
            thr_bat.IsBackground = true;
            thr_bat.Start();
        }
        private void AboutThreadInit()
        {
            thr_about = new Thread(about_thread);
            thr_about.Priority = ThreadPriority.Lowest;
            thr_about.IsBackground = true;
            thr_about.Start();
        }
        /// <summary>
        /// When a connection is selected, this fills the slot at writeAddr with 8, 15 and the
        /// current channel, then advances writeAddr modulo 512, so slot 511 wraps to 0. The lock
        /// covers the whole if statement.
        /// </summary>
        public override void PageThread_Proc()
        {
            lock (sendLock)
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 15;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = G24_Channel;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        private void bat_thread()
        {
            // While the gate is set, this loop queues a two-byte request [8, 177] every 1500 ms.
            while (true)
            {
                bat_event.WaitOne();
                // conn_index is read once per pass, so every index into fastConnList in this pass
                // uses the same connection.
                var idx = NavigationViewModel.Instance.conn_index;
                lock (sendLock)
                if (idx != -1)
                {
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 8;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 177;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                Thread.Sleep(1500);
            }
        }

        private void about_thread()
        {
            // Every 123 ms (0x7B) while the gate is set, this puts each group number back to its
            // fixed value. Any other value written to them is replaced on the next pass, and a
            // notification is raised only when a value actually differs.
            while (true)
            {
                about_event.WaitOne();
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
                Thread.Sleep(0x7B);
            }
        }

    }
}
