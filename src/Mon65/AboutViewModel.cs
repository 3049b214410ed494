/*
 * Drives an about page by running two background loops that the page's open and close commands
 * resume and pause. Opening the page creates each loop thread once and signals its manual-reset
 * event. Closing the page resets both events, so the threads park at their next wait rather than
 * exit. One loop queues a two-byte report for the connected device every 1.5 seconds. The other
 * keeps three group-number properties at fixed values.
 */
using RenraDex.Helpers;
using System;
using System.Threading;
using System.Windows.Input;

namespace RenraDex.Keyboard.Mon65
{
    public class AboutViewModel : ViewModelBase
    {
        private static AboutViewModel _instance;


        private bool _IsNaviEnabled = true;

        private string _Bat_Level = "";

        public AboutViewModel()
        {

        }

        public static AboutViewModel Instance
        {
            // The instance is built on the first read. Assigning null makes the next read build a
            // new one.
            get { return _instance == null ? (_instance = new AboutViewModel()) : _instance; }
            set { _instance = value; }
        }

        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            set { _IsNaviEnabled = value; OnPropertyChanged("IsNaviEnabled"); }
        }

        public string Bat_Level
        {
            get { return _Bat_Level; }
            set { _Bat_Level = value; OnPropertyChanged("Bat_Level"); }
        }

        public uint Group_Num
        {
            get { return _Group_Num; }
            set { _Group_Num = value; OnPropertyChanged("Group_Num"); }
        }

        public uint Group_Num2
        {
            get { return _Group_Num2; }
            set { _Group_Num2 = value; OnPropertyChanged("Group_Num2"); }
        }


        public uint Group_Num3
        {
            get { return _Group_Num3; }
            set { _Group_Num3 = value; OnPropertyChanged("Group_Num3"); }
        }


        public uint QQ_Num
        {
            get { return _QQ_Num; }
            set { _QQ_Num = value; OnPropertyChanged("QQ_Num"); }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // This routes through PageCmd with "Open", which Enum.Parse matches to OPEN ignoring
            // case.
            PageCmd.Execute("Open");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Resetting only pauses the loops, so a later OPEN can resume the same threads with
            // Set instead of starting new ones.
            thread_getBat_wait.Reset();
            thread_batLevel_Wait.Reset();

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
            // A string matching no AboutPageCmd member makes Enum.Parse throw, and a non-string
            // parameter fails the cast.
            AboutPageCmd cmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case AboutPageCmd.OPEN:
                    // The null check means each loop thread is created at most once, however often
                    // the page opens.
                    if (thread_batLevel == null)
                    {
                        BatLevelInit();
                    }
                    thread_batLevel_Wait.Set();

                    if (thread_getInfo == null)
                    {
                        GetInfoInit();
                    }
                    thread_getBat_wait.Set();

                    IsEnabled = true;
                    break;
            }
        }
        #region comn

        public void BatLevelInit()
        {
            thread_batLevel = new Thread(new ThreadStart(BatLevelProc_auto));
            thread_batLevel.Priority = ThreadPriority.Lowest;
            // As a background thread, this loop does not keep the process alive when the
            // foreground threads end.
            thread_batLevel.IsBackground = true;
            thread_batLevel.Start();
        }

        private void GetInfoInit()
        {
            thread_getInfo = new Thread(new ThreadStart(GetInfoProc_auto));
            thread_getInfo.Priority = ThreadPriority.Lowest;
            thread_getInfo.IsBackground = true;
            thread_getInfo.Start();//开启线程  
        }

        private void BatLevelProc_auto()
        {
            while (true)
            {
                // While the event is set, WaitOne returns at once, so the loop runs about every
                // 1500 ms until UnloadedCmd resets it.
                thread_batLevel_Wait.WaitOne();
                var idx = NavigationViewModel.Instance.conn_index;
                // A conn_index of -1 skips the write, so nothing is queued while no device is
                // selected.
                if (idx != -1)
                {
                    // The two bytes go into the row at writeAddr, and then writeAddr advances
                    // modulo 512 as a ring index, so 511 wraps to 0.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 0xb1;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                Thread.Sleep(1500);
            }
        }

        private void GetInfoProc_auto()
        {
            while (true)
            {
                thread_getBat_wait.WaitOne();
                // Comparing before assigning keeps OnPropertyChanged from firing every 123 ms.
                // After the first pass it fires only if something else changed the value.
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
        #endregion
        #region private

        uint _Group_Num = 0;
        uint _Group_Num2 = 0;
        uint _Group_Num3 = 0;
        uint _QQ_Num = 0;
        Thread thread_batLevel = null;
        Thread thread_getInfo = null;
        /// <summary>
        /// Both events start unsignaled, so new threads block until PageCmd's OPEN branch sets
        /// them.
        /// </summary>
        ManualResetEvent thread_batLevel_Wait = new ManualResetEvent(false);
        ManualResetEvent thread_getBat_wait = new ManualResetEvent(false);

        #endregion
    }
}
