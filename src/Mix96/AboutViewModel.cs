/*
 * Backs the About page: it exposes the connection's g24 address and channel, a Bat_Level string
 * and three group numbers for binding, and queues small reports into the active connection's send
 * ring. OPEN comes from the Loaded command. It starts the base page thread once and signals it
 * through mre. It also starts a background loop that, while tPage_mre is set, holds the three
 * group numbers at fixed values. Unloaded resets both events, so the loops block in WaitOne until
 * the next OPEN. A separate loop started by BatLevelInit waits on bat_read_mre and queues a
 * two-byte report every 1.5 s.
 */
using RenraDex.Keyboard.Mix96;
using Helpers;
using System;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.Mix96
{
    public class AboutViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on the first get of Instance; the setter can replace it, and later gets
        /// return the replacement.
        /// </summary>
        private static AboutViewModel instance = null;
        public static AboutViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new AboutViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }


        public AboutViewModel()
        {
            
        }

        /// <summary>
        /// Gate for Thread_BatLevel_Proc: while reset, that loop blocks in WaitOne. It starts reset
        /// and is reset again on Unloaded.
        /// </summary>
        ManualResetEvent bat_read_mre = new ManualResetEvent(false);
        /// <summary>
        /// Gate for tPage_PKG_Announce_Proc. OPEN sets it and Unloaded resets it, so the loop runs
        /// only while the page is open.
        /// </summary>
        ManualResetEvent tPage_mre = new ManualResetEvent(false);


        bool isNaviEnabled = true;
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
                // Formats the address as uppercase hex padded to at least two digits, e.g. 10
                // gives "0A" and 255 gives "FF"; COPY_ID puts this same string on the clipboard.
                return NavigationViewModel.Instance.g24.addr.ToString("X2");
            }
        }

        public byte G24_Channel
        {
            get
            {
                return NavigationViewModel.Instance.g24.channel;
            }
            set
            {
                // Only a real change bumps newTaskID, so rewriting the same channel leaves it
                // untouched. The new channel is read by PageThread_Proc when it builds its report.
                if (NavigationViewModel.Instance.g24.channel != value)
                {
                    NavigationViewModel.Instance.g24.channel = value;
                    newTaskID++;
                }
            }
        }

        string batLevel = "";
        public string Bat_Level
        {
            get { return batLevel; }
            set
            {
                batLevel = value;
                OnPropertyChanged("Bat_Level");
            }
        }

        uint group_num;
        public uint Group_Num
        {
            get { return group_num; }
            set
            {
                group_num = value;
                OnPropertyChanged("Group_Num");
            }
        }

        uint group_num2;
        public uint Group_Num2
        {
            get { return group_num2; }
            set
            {
                group_num2 = value;
                OnPropertyChanged("Group_Num2");
            }
        }

        uint group_num3;
        public uint Group_Num3
        {
            get { return group_num3; }
            set
            {
                group_num3 = value;
                OnPropertyChanged("Group_Num3");
            }
        }

        uint qq_num;
        public uint QQ_Num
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
            PageCmd.Execute("OPEN");
            return;
        }

        /// <summary>
        /// Resetting both events parks the background loops instead of ending them, so they keep
        /// their threads and resume when OPEN sets the events again.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            tPage_mre.Reset();
            bat_read_mre.Reset();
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
            // Parsing ignores case, so "open" and "OPEN" both match. A name not in AboutPageCmd
            // throws ArgumentException, and a non-string parameter throws InvalidCastException.
            AboutPageCmd cmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case AboutPageCmd.OPEN:
                    // The page thread and the announce thread are created only when their fields
                    // are null, so repeated OPENs reuse them and only set their events again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    if (tPage_PKG_Announce == null)
                        PageThread_PKG_AnnounceInit();
                    tPage_mre.Set();
                    IsEnabled = true;
                    break;
                case AboutPageCmd.COPY_ID:
                    Clipboard.SetDataObject(G24ID);
                    break;
                default:
                    break;
            }
        }


        Thread thread_BatLevel;
        Thread tPage_PKG_Announce;

        public void BatLevelInit()
        {
            thread_BatLevel = new Thread(new ThreadStart(Thread_BatLevel_Proc));
            thread_BatLevel.Priority = ThreadPriority.Lowest;
            thread_BatLevel.IsBackground = true;
            thread_BatLevel.Start();
        }

        private void PageThread_PKG_AnnounceInit()
        {
            tPage_PKG_Announce = new Thread(new ThreadStart(tPage_PKG_Announce_Proc));
            tPage_PKG_Announce.Priority = ThreadPriority.Lowest;
            tPage_PKG_Announce.IsBackground = true;
            tPage_PKG_Announce.Start();
        }

        /// <summary>
        /// Queues one three-byte report (0x08, 0x0f, current channel) into slot writeAddr of the
        /// connection's send ring, then advances writeAddr modulo 512; e.g. slot 511 is written and
        /// writeAddr wraps to 0. Nothing is queued while conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0f;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = G24_Channel;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }


        /// <summary>
        /// Runs forever on a lowest-priority background thread, so it does not keep the process
        /// alive when the UI closes.
        /// </summary>
        private void Thread_BatLevel_Proc()
        {
            while (true)
            {
                bat_read_mre.WaitOne();
                // conn_index is read once per pass, so all indexing in this pass uses the same
                // list entry even if the connection changes meanwhile.
                var idx = NavigationViewModel.Instance.conn_index;
                if (idx != -1)
                {
                    // Report 0x08, 0xb1 fills only bytes 0 and 1 of the slot. Byte 2 is left as
                    // the slot already holds it.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 0xb1;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                Thread.Sleep(1500);
            }

        }

        private void tPage_PKG_Announce_Proc()
        {
            while(true)
            {
                tPage_mre.WaitOne();
                // Each value is assigned only when it differs, so PropertyChanged fires once
                // rather than on every 123 ms pass.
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

    }//END OF CLASS
}
