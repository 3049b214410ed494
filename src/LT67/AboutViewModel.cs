/*
 * Shows a device info page and keeps background work running while it is open. Opening the page
 * starts three worker loops, each created once and reused after that. A battery loop queues a BAT
 * request about every 1.5 s. The page thread queues a G24_SET row with the current channel. A
 * display loop keeps three group numbers at fixed values. Each loop is gated by a
 * ManualResetEvent: OPEN sets it and unloading resets it, so the threads pause instead of ending.
 * The battery and page loops write rows into the connected device's 512-row send ring, and
 * sendBufLock stops their writes from interleaving.
 */
using RenraDex.Helpers;
using System;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.LT67
{
    public class AboutViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily by the Instance getter on first read. The setter can replace it outright.
        /// </summary>
        private static AboutViewModel _instance;

        public AboutViewModel()
        {

        }

        public static AboutViewModel Instance
        {
            get
            {
                if (_instance == null)

                    _instance = new AboutViewModel();

                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Backing fields for the bound numbers. The three group fields are rewritten by _Display,
        /// while _qq_num changes only through its setter.
        /// </summary>
        uint _group_num = 0;
        uint _group_num2 = 0;
        uint _group_num3 = 0;
        uint _qq_num = 0;
        bool _isNavi_enabled = true;
        string _bat_level = "";
        /// <summary>
        /// Each thread is created at most once, on the first OPEN. It is a background thread that
        /// lives until the process exits, and its loop runs only while the matching event below is
        /// signalled.
        /// </summary>
        Thread _BatLevelThread = null;
        Thread _DispalyThread = null;
        // The page thread and the battery thread both queue rows into the same send ring.
        private readonly object sendBufLock = new object();
        /// <summary>
        /// These are manual-reset events, so a Set stays in effect. The gated loop keeps cycling
        /// until UnloadedCmd_Execute calls Reset; it does not run just once per Set.
        /// </summary>
        ManualResetEvent _BatLevelProcess = new ManualResetEvent(false);
        ManualResetEvent _DispalyProcess = new ManualResetEvent(false);

        public bool IsNaviEnabled
        {
            get { return _isNavi_enabled; }
            set
            {
                _isNavi_enabled = value;
                RaisePropertyChanged("IsNaviEnabled");
            }
        }
        public string G24ID
        {
            // X8 gives eight uppercase hex digits padded with zeros. For example, addr 0x1A2B
            // shows as "00001A2B".
            get { return NavigationViewModel.Instance.g24.addr.ToString("X8"); }
        }
        public byte G24_Channel
        { 
            get { return NavigationViewModel.Instance.g24.channel; }
            // Only a real change to the channel increments newTaskID. Assigning the value it
            // already holds does nothing.
            set { if (NavigationViewModel.Instance.g24.channel != value) { NavigationViewModel.Instance.g24.channel = value;
                    newTaskID++; } }
        }
        public string Bat_Level
        {
            get { return _bat_level; }
            set { _bat_level = value; RaisePropertyChanged("Bat_Level"); }
        }

        public uint Group_Num
        {
            get { return _group_num; }
            set { _group_num = value; RaisePropertyChanged("Group_Num"); }
        }
        public uint Group_Num2
        {
            get { return _group_num2; }
            set { _group_num2 = value; RaisePropertyChanged("Group_Num2"); }
        }
        public uint Group_Num3
        {
            get { return _group_num3; }
            set { _group_num3 = value; RaisePropertyChanged("Group_Num3"); }
        }
        public uint QQ_Num 
        {
            get { return _qq_num; }
            set { _qq_num = value; RaisePropertyChanged("QQ_Num"); }
        }

        /// page function
        public override void LoadedCmd_Execute(object parameter) //page loaded command
        {
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter) //page unloaded command
        {
            // Resetting both events parks the battery and display loops at WaitOne at the top of
            // their next pass. The threads stay alive, and the next OPEN resumes them by setting
            // the events again.
            _DispalyProcess.Reset();
            _BatLevelProcess.Reset();
            if (CurPage != null)
                CurPage = null;
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an AboutPageCmd, in any letter case. Any other
            // name makes Enum.Parse throw, and a non-string parameter fails the cast.
            AboutPageCmd cmd = ((AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true));
            switch (cmd)
            {
                case AboutPageCmd.OPEN:
                    // Threads are created only when their field is still null. Later OPENs just
                    // signal the events again, so repeated page loads never start extra threads.
                    // The page thread, made through PageThreadInit(30) and gated by mre, follows
                    // the same create-once-then-signal pattern.
                    if (_BatLevelThread == null)
                        BatLevelInit();
                    _BatLevelProcess.Set();
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set(); 
                    if (_DispalyThread == null)
                        DispalyInit();
                    _DispalyProcess.Set();
                    IsEnabled = true;
                    break;
                case AboutPageCmd.COPY_ID:
                    // Copies the same eight-digit hex text that G24ID shows.
                    Clipboard.SetDataObject(G24ID);
                    break;
                case AboutPageCmd.LAG_TEST:
                    NavigationViewModel.Instance.LAG_TEST_CMD();
                    break;
            }
        }

        public void BatLevelInit()
        {
            _BatLevelThread = new Thread(new ThreadStart(_BatThread));
            // Lowest priority keeps this polling loop behind other work. As a background thread it
            // does not keep the process running at exit.
            _BatLevelThread.Priority = ThreadPriority.Lowest;
            _BatLevelThread.IsBackground = true;
            _BatLevelThread.Start();

        }
        void DispalyInit()
        {
            _DispalyThread = new Thread(new ThreadStart(_Display));
            _DispalyThread.Priority = ThreadPriority.Lowest;
            _DispalyThread.IsBackground = true;
            _DispalyThread.Start();
        }

        /// <summary>
        /// Queues one G24_SET row carrying the current channel into the send ring. Nothing
        /// is queued while conn_index is -1, meaning no device is connected.
        /// </summary>
        public override void PageThread_Proc()
        {
            // The lock keeps the battery thread from claiming the same writeAddr slot between this
            // fill and the advance below.
            lock (sendBufLock)
            {
            if (NavigationViewModel.Instance.conn_index != -1) 
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.G24_SET; 
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = G24_Channel;
                // The row is filled first and the index advanced afterwards, then wrapped at 512.
                // For example, writeAddr 511 becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr ++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
            }
        }

        /// <summary>
        /// Queues a BAT request about every 1.5 s while the page is open. The loop
        /// never exits; it parks at WaitOne after the page unloads.
        /// </summary>
        private void _BatThread()
        {
            while (true)
            {
                _BatLevelProcess.WaitOne();
                lock (sendBufLock)
                {
                // conn_index is read once so the -1 check and every index below refer to the same
                // connection, even if another thread changes it.
                int idx = NavigationViewModel.Instance.conn_index;
                if (idx != -1) 
                {
                    try
                    {
                        var w = NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr;
                        NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[w, 0] = (byte)HEAD_CMD.MASTER_PROC;
                        NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[w, 1] = (byte)MASTER_CMD.BAT; 
                        NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                    }
                    catch (IndexOutOfRangeException)
                    {
                    }
                }
                }
                // The sleep happens outside the lock, so the page thread never waits out this 1.5
                // s pause.
                Thread.Sleep(1500);
            }
        }

        private void _Display()
        {
            while(true)
            {
                _DispalyProcess.WaitOne();
                // Each value is compared first, so PropertyChanged is raised only when a value
                // differs. After the first pass, the 123 ms loop raises no further notifications.
                if(Group_Num != 233721336)
                    Group_Num = 233721336;
                if(Group_Num2 != 100378802)
                    Group_Num2 = 100378802;
                if(Group_Num3 != 976205790)
                    Group_Num3 = 976205790;
                Thread.Sleep(123);
            }
        }
    }
}
