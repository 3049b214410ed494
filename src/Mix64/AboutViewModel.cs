/*
 * Backs the About page: it shows the g24 address and channel held in
 * NavigationViewModel.Instance.g24, a battery-level string and three group numbers for binding,
 * and queues commands into the connected device's send ring buffer. Opening the page runs the OPEN
 * command, which calls PageThreadInit only when tPage is null, starts the push loop once and
 * releases it through pushTimerEvent. Unloading resets pushTimerEvent and batLevelEvent, so both
 * background loops block at their next WaitOne. PageThread_Proc queues the current channel, and
 * the battery loop queues a two-byte command every 1.5 s while batLevelEvent is set.
 */
using RenraDex.Helpers;
using System;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.Mix64
{
    public class AboutViewModel : ViewModelBase
    {
        private static AboutViewModel _instance = null;
        /// <summary>
        /// Created lazily on the first get; the setter can replace the instance, and after it is
        /// set to null the next get builds a fresh one.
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
            set
            {
                _instance = value;
            }
        }
        public AboutViewModel() : base()
        {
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
                OnPropertyChanged(nameof(IsNaviEnabled));
            }
        }
        public string G24ID
        {
            get
            {
                // Formats the address as lowercase hex padded to at least four digits, so an
                // address of 0x1A reads "001a"; COPY_ID puts this same text on the clipboard.
                return NavigationViewModel.Instance.g24.addr.ToString("x4");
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
                // Only a real change bumps newTaskID, so writing back the channel that is already
                // stored does not count as a new task.
                if (NavigationViewModel.Instance.g24.channel != value)
                {
                    NavigationViewModel.Instance.g24.channel = value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// These stay at zero and the empty string until PushTimerThrad_Proc or a caller assigns
        /// them.
        /// </summary>
        uint group_num = 0;
        uint group_num2 = 0;
        uint group_num3 = 0;
        uint qq_num = 0;
        string bat_level = "";
        /// <summary>
        /// 电池电量
        /// </summary>
        public string Bat_Level
        {
            get
            {
                return bat_level;
            }
            set
            {
                bat_level = value;
                OnPropertyChanged(nameof(Bat_Level));
            }
        }
        public uint Group_Num
        {
            get
            {
                return group_num;
            }
            set
            {
                group_num = value;
                OnPropertyChanged(nameof(Group_Num));
            }

        }
        public uint Group_Num2
        {
            get
            {
                return group_num2;
            }
            set
            {
                group_num2 = value;
                OnPropertyChanged(nameof(Group_Num2));
            }
        }
        public uint Group_Num3
        {
            get
            {
                return group_num3;
            }
            set
            {
                group_num3 = value;
                OnPropertyChanged(nameof(Group_Num3));
            }
        }
        public uint QQ_Num
        {
            get
            {
                return qq_num;
            }
            set
            {
                qq_num = value;
                OnPropertyChanged(nameof(QQ_Num));
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load goes through the same OPEN path as an explicit command, so first load and
            // later reopens share the thread start-up logic.
            PageCmd.Execute(nameof(AboutPageCmd.OPEN));
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Resetting rather than stopping leaves both background threads alive; each blocks at
            // its next WaitOne until its event is set again, so reopening resumes them without new
            // threads.
            this.pushTimerEvent.Reset();
            this.batLevelEvent.Reset();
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
            // Parsing ignores case, so "open" and "OPEN" both match; a non-string parameter throws
            // InvalidCastException and an unknown name throws ArgumentException.
            AboutPageCmd cmd_cmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);
            //轮询线程初始化
            switch (cmd_cmd)
            {
                case AboutPageCmd.OPEN:
                    if (this.tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();//结束睡眠
                    // Checking the thread reference keeps repeated opens from starting a second
                    // push loop; the Set below is what lets the existing loop run again.
                    if (pushTimerThread == null)
                    {
                        pushTimerThrad();
                    }
                    this.pushTimerEvent.Set();
                    IsEnabled = true;
                    break;
                case AboutPageCmd.COPY_ID:
                    Clipboard.SetDataObject(G24ID);
                    break;
            }
        }
        /// <summary>
        /// 电池电量
        /// </summary>
        public void BatLevelInit()
        {
            // Each call creates and starts another thread; it runs at lowest priority as a
            // background thread, so it does not keep the process alive, and it writes nothing
            // until batLevelEvent is set.
            this.batLevelThread = new Thread(new ThreadStart(BatLevelThread_Proc));
            this.batLevelThread.Priority = ThreadPriority.Lowest;
            this.batLevelThread.IsBackground = true;
            this.batLevelThread.Start();//启动线程
        }
        /// <summary>
        /// 定时推送线程
        /// </summary>
        private void pushTimerThrad()
        {
            this.pushTimerThread = new Thread(new ThreadStart(PushTimerThrad_Proc));
            this.pushTimerThread.Priority = ThreadPriority.Lowest;
            this.pushTimerThread.IsBackground = true;
            this.pushTimerThread.Start();//启动线程
        }
        public override void PageThread_Proc()
        {
            // A conn_index of -1 is taken as no connected entry, and nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills the three bytes of the slot at writeAddr: two fixed command bytes, then
                // the current G24_Channel.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0F;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = G24_Channel;
                // The slot is filled before writeAddr moves past it; wrapping keeps the position
                // in 0..511, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        private void BatLevelThread_Proc()
        {
            while (true)
            {
                batLevelEvent.WaitOne();
                // The index is read once per pass, so every write below targets the same entry
                // even if conn_index changes during the pass.
                var idx = NavigationViewModel.Instance.conn_index;
                if (idx != -1)
                {
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 0xB1;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                // The 1500 ms sleep limits this loop to one queued command per 1.5 s while the
                // event stays set.
                Thread.Sleep(1500);
            }
        }
        private void PushTimerThrad_Proc()
        {
            while (true)
            {
                pushTimerEvent.WaitOne();
                // Assigning only on a mismatch avoids raising PropertyChanged every 123 ms; after
                // the first pass the values stay put unless something else changes them.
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
        private bool isNaviEnabled = true;
        private Thread batLevelThread;
        private Thread pushTimerThread;
        private ManualResetEvent batLevelEvent = new ManualResetEvent(false);
        private ManualResetEvent pushTimerEvent = new ManualResetEvent(false);
    }
}
