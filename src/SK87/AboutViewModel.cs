/*
 * Drives an about page that starts or resumes two low-priority background loops when it opens and
 * pauses them when it unloads. Each loop blocks on its own ManualResetEvent, so the OPEN command
 * sets both events and unload resets them. The threads are created once and kept for later
 * openings. One loop queues a fixed two-byte request into the connected device's send ring buffer,
 * the other keeps three group properties at fixed values, and bindings learn of changes through
 * OnPropertyChanged.
 */
using System;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.SK87
{
    public class AboutViewModel : Helpers.ViewModelBase
    {
        private static AboutViewModel _instance = null;
        // ---------------constructor----------------
        public AboutViewModel()
        {
        }
        public static AboutViewModel Instance
        {
            // The getter creates one shared instance on first access; the setter can replace it,
            // and later reads return the replacement.
            get { if (_instance == null) _instance = new AboutViewModel(); return AboutViewModel._instance; }
            set { AboutViewModel._instance = value; }
        }
        // ------------------------------------------
        private bool _isNaviEnabled = true;
        public bool IsNaviEnabled
        {
            set { _isNaviEnabled = value; OnPropertyChanged("IsNaviEnabled"); }
            get { return _isNaviEnabled; }
        }
        private string _BatLevel = "";
        public string Bat_Level
        {
            set { _BatLevel = value; OnPropertyChanged("Bat_Level"); }
            get { return _BatLevel; }
        }

        private uint _Group_Num = 0;
        public uint Group_Num
        {
            get { return _Group_Num; }
            set { _Group_Num = value; OnPropertyChanged("Group_Num"); }
        }

        private uint _Group_Num2 = 0;
        public uint Group_Num2
        {
            get { return _Group_Num2; }
            set { _Group_Num2 = value; OnPropertyChanged("Group_Num2"); }
        }

        private uint _Group_Num3 = 0;
        public uint Group_Num3
        {
            get { return _Group_Num3; }
            set { _Group_Num3 = value; OnPropertyChanged("Group_Num3"); }
        }

        private uint _QQ_Num = 0;
        public uint QQ_Num
        {
            get { return _QQ_Num; }
            set { _QQ_Num = value; OnPropertyChanged("QQ_Num"); }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends page loading through the same command path as a bound OPEN by passing the
            // enum's numeric value as a string, which Enum.Parse accepts.
            PageCmd.Execute(((int)AboutPageCmd.OPEN).ToString());
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Resetting both events makes each loop block at its next WaitOne; a pass that is
            // already past the wait still finishes.
            DebugManualEvent.Reset();
            ManualEvent.Reset();
            if (CurPage != null)
                CurPage = null;
            base.UnloadedCmd_Execute(parameter);
        }
        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case and throws on a string that names no AboutPageCmd member; the
            // cast throws if the parameter isn't a string.
            AboutPageCmd cmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case AboutPageCmd.OPEN:
                    // The null check builds each thread only on the first OPEN; later openings
                    // just set the event to wake the existing thread.
                    if (thread == null)
                        BatLevelInit();
                    ManualEvent.Set();
                    
                    if (DebugThread == null)
                        DebugThread_Init();
                    DebugManualEvent.Set();

                    IsEnabled = true;
                    break;
                case AboutPageCmd.COPY_ID:
                    Clipboard.SetDataObject(NavigationViewModel.Instance.G24ID);
                    break;
            }

        }

        private Thread thread;
        private Thread DebugThread;
        private ManualResetEvent ManualEvent = new ManualResetEvent(false);
        private ManualResetEvent DebugManualEvent = new ManualResetEvent(false);

        public void BatLevelInit()
        {
            thread = new Thread(thread_proc);

            thread.Priority = ThreadPriority.Lowest;

            thread.IsBackground = true;

            thread.Start();
        }
        void DebugThread_Init()
        {
            DebugThread = new Thread(DebugThread_proc);

            DebugThread.Priority = ThreadPriority.Lowest;

            DebugThread.IsBackground = true;

            DebugThread.Start();
        }
        private void thread_proc()
        {
            while (true)
            {
                ManualEvent.WaitOne();

                var idx = NavigationViewModel.Instance.conn_index;
                // A conn_index of -1 means no device is connected, so nothing is queued and the
                // loop just sleeps.
                if (idx != -1)//当前设备连接
                {
                    // Both bytes go into the row at writeAddr, then the index advances and wraps
                    // at 512: 511 plus one is 512, and 512 % 512 is 0, so the next request reuses
                    // the first row.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 0x8;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 0xB1;

                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }

                // While the page is open, one request is queued about every 1.5 seconds.
                Thread.Sleep(1500);
            }
        }
        void DebugThread_proc()
        {
            while (true)
            {
                DebugManualEvent.WaitOne();

                // Comparing first means a change notification fires only when a value differs, not
                // on every 123 ms pass.
                if (Group_Num != 233721336)
                    Group_Num = 233721336;
                if (Group_Num2 != 100378802)
                    Group_Num2 = 100378802;
                if (Group_Num3 != 976205790)
                    Group_Num3 = 976205790;

                Thread.Sleep(123);
            }
        }
    }
}
