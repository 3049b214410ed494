/*
 * Drives the about page for a keyboard: it shows the G24 address as hex, lets the channel be
 * changed, and starts two low-priority background loops when the page opens. One loop queues a
 * two-byte report into the connected device's send ring every 1.5 seconds. The other keeps three
 * number properties at fixed values. Each loop blocks on its own ManualResetEvent, which OPEN sets
 * and unloading resets. Writes into the send ring here hold sendBufLock, fill the row at writeAddr
 * and then advance writeAddr modulo 512.
 */
using Helpers;
using System;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.ID68
{
    public class AboutViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created shared instance, which the Instance setter can also
        /// replace.
        /// </summary>
        private static AboutViewModel _viewModel;
        private uint _group_num;
        private uint _group_num2;
        private uint _group_num3;
        private uint _QQ_num;
        private Thread page_thread;
        private Thread nums_thread;
        private bool _is_enabled = true;
        private string _bat_level = "";
        /// <summary>
        /// Both events start unsignaled, so each worker thread blocks at WaitOne until OPEN sets
        /// its event, and UnloadedCmd_Execute resets them again.
        /// </summary>
        private ManualResetEvent bat_suspendEvent = new ManualResetEvent(false);
        private ManualResetEvent qq_suspendEvent = new ManualResetEvent(false);
        /// <summary>
        /// Static, so every instance shares one lock, and a row's bytes are written together with
        /// the writeAddr advance that follows them.
        /// </summary>
        private static readonly object sendBufLock = new object();
        public AboutViewModel()
        {
        }
        /// <summary>
        /// Creates the instance on the first read and returns that same one afterwards unless the
        /// setter swaps it.
        /// </summary>
        public static AboutViewModel Instance//用来get和set属性值
        {
            get
            {
                if (_viewModel == null)
                {
                    _viewModel = new AboutViewModel();
                }
                return _viewModel;
            }
            set { _viewModel = value; }
        }
        public bool IsNaviEnabled
        {
            get { return _is_enabled; }
            set
            {
                this._is_enabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }


        public string G24ID
        {
            // Formats the address as uppercase hexadecimal without a prefix, so 0x1A2B becomes
            // "1A2B". COPY_ID puts this string on the clipboard.
            get { return NavigationViewModel.Instance.g24.addr.ToString("X"); }
        }

        public byte G24_Channel
        {
            get { return NavigationViewModel.Instance.g24.channel; }
            set
            {
                // Only a real change writes the channel and bumps newTaskID. Assigning the current
                // value does nothing, and no change notification is raised either way.
                if (NavigationViewModel.Instance.g24.channel != value)
                {
                    NavigationViewModel.Instance.g24.channel = value;
                    newTaskID++;
                }
            }
        }

        public string Bat_Level
        {
            get {
                return _bat_level;
            }
            set {
                _bat_level = value;
                OnPropertyChanged("Bat_Level");
            }
        }

        public uint Group_Num
        {
            get { return _group_num; }
            set
            {
                this._group_num = value;
                OnPropertyChanged("Group_Num");
            }
        }
        public uint Group_Num2
        {
            get { return _group_num2; }
            set
            {
                this._group_num2 = value;
                OnPropertyChanged("Group_Num2");
            }
        }
        public uint Group_Num3
        {
            get { return _group_num3; }
            set
            {
                this._group_num3 = value;
                OnPropertyChanged("Group_Num3");
            }
        }
        public uint QQ_Num
        {
            get { return _QQ_num; }
            set
            {
                this._QQ_num = value;
                OnPropertyChanged("QQ_Num");
            }
        }
        public override void LoadedCmd_Execute(Object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(Object parameter)
        {
            // Resetting the events makes both worker loops block at WaitOne on their next pass.
            // The threads keep running, so a later OPEN can resume them.
            qq_suspendEvent.Reset();
            bat_suspendEvent.Reset();
            if (CurPage != null)
            {
                CurPage = null;
            }
        }


        public override bool PageCmd_CanExecute(Object parameter)
        {
            return (true);
        }
        public override void PageCmd_Execute(Object parameter)
        {
            // Parsing ignores case, and a string that names no AboutPageCmd member makes
            // Enum.Parse throw.
            AboutPageCmd cmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case AboutPageCmd.OPEN:
                    // OPEN starts each thread only while its field is still null. Later OPENs only
                    // signal the events so the existing loops resume.
                    if (page_thread == null)
                    {
                        BatLevelInit();
                    }
                    bat_suspendEvent.Set();
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    if (nums_thread == null)
                    {
                        NumsInit();
                    }
                    qq_suspendEvent.Set();
                    IsEnabled = true;

                    break;
                case AboutPageCmd.COPY_ID:
                    Clipboard.SetDataObject(G24ID);
                    break;
                case AboutPageCmd.LAG_TEST:
                    NavigationViewModel.Instance.LAG_TEST_CMD();
                    break;
                
            }

        }
        public void BatLevelInit()
        {
            page_thread = new Thread(BatLevelThread_Proc);
            page_thread.Priority = ThreadPriority.Lowest;
            page_thread.IsBackground = true;
            page_thread.Start();
        }
        private void NumsInit()
        {
            nums_thread = new Thread(NumsThread_Proc);
            nums_thread.Priority = ThreadPriority.Lowest;
            nums_thread.IsBackground = true;
            nums_thread.Start();
        }

        /// <summary>
        /// Queues one report for the current channel: 0x08, 0x0f and the channel value go into
        /// columns 0 to 2. Then writeAddr advances, wrapping 511 back to 0.
        /// </summary>
        public override void PageThread_Proc()
        {
            lock (sendBufLock)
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
        }
        private void BatLevelThread_Proc()
        {
            while (true)
            {
                // Blocks here while the page is unloaded. When signaled, the loop queues one
                // report and then sleeps 1500 ms, so there is at most one report per 1.5 seconds.
                bat_suspendEvent.WaitOne();
                lock (sendBufLock)
                {
                // conn_index is read once, so all four lines address the same connection even if
                // the index changes meanwhile. At -1 nothing is queued, but the loop still sleeps.
                var idx = NavigationViewModel.Instance.conn_index;
                if (idx != -1)
                {
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 0xb1;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                }
                Thread.Sleep(1500);
            }
        }
        private void NumsThread_Proc()
        {
            while(true)
            {
                qq_suspendEvent.WaitOne();
                // Each value is written only when it differs, because the setters raise
                // PropertyChanged on every assignment. The 123 ms sleep sets the pace of the loop.
                if(Group_Num != 233721336)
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
