/*
 * A view model for an about page, with one shared instance created lazily through Instance. The
 * first OPEN command starts two low-priority background threads, and each later OPEN only signals
 * them through their events. Unloading resets both events, so the threads block at their next
 * WaitOne until the page opens again. One thread queues a two-byte request for the connected
 * device every 1.5 seconds, and the other keeps the three group properties at fixed values.
 */
using System;
using System.Threading;
using System.Windows;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.Pro96
{
    public class AboutViewModel : ViewModelBase
    {
        private static AboutViewModel _instance;
        private uint _GroupNum;
        private uint _GroupNum2;
        private uint _GroupNum3;
        private uint _qqNum;
        private Thread _BatLevelThread;
        private Thread _QQAndNumThread;
        private bool _IsNaviEnabled = true;
        private string _Bat_Level = "";

        // Thread signal.
        private ManualResetEvent _setBatLevel = new ManualResetEvent(false);
        private ManualResetEvent _setQQAndNum = new ManualResetEvent(false);

        public AboutViewModel()
        {

        }

        public static AboutViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new AboutViewModel();
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            set
            {
                _IsNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }

        public string Bat_Level
        {
            get { return _Bat_Level; }
            set
            {
                _Bat_Level = value;
                OnPropertyChanged("Bat_Level");
            }
        }

        public uint Group_Num
        {
            get { return _GroupNum; }
            set
            {
                _GroupNum = value;
                OnPropertyChanged("Group_Num");
            }
        }

        public uint Group_Num2
        {
            get { return _GroupNum2; }
            set
            {
                _GroupNum2 = value;
                OnPropertyChanged("Group_Num2");
            }
        }

        public uint Group_Num3
        {
            get { return _GroupNum3; }
            set
            {
                _GroupNum3 = value;
                OnPropertyChanged("Group_Num3");
            }
        }

        public uint QQ_Num
        {
            get { return _qqNum; }
            set
            {
                _qqNum = value;
                OnPropertyChanged("QQ_Num");
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Resetting the events pauses the worker threads rather than ending them, so a later OPEN
        /// resumes the same threads.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            _setQQAndNum.Reset();
            _setBatLevel.Reset();
            if (CurPage != null) CurPage = null;
            base.UnloadedCmd_Execute(parameter);

        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // A parameter that is not a string fails the cast, and a string that matches no
            // AboutPageCmd name makes Enum.Parse throw; matching ignores case, so "open" selects
            // OPEN.
            string cmd = (string)parameter;
            AboutPageCmd pageCmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), cmd, true);
            switch (pageCmd)
            {
                case AboutPageCmd.OPEN:
                    // The null checks create each thread only once, so reopening the page just
                    // sets the events again.
                    if (_BatLevelThread == null) BatLevelInit();
                    _setBatLevel.Set();
                    if (_QQAndNumThread == null) StartQQAndNumThread();
                    _setQQAndNum.Set();
                    IsEnabled = true;
                    break;
                case AboutPageCmd.COPY_ID:
                    Clipboard.SetDataObject(NavigationViewModel.Instance.G24ID);
                    break;
                default:
                    break;
            }
        }

        public void BatLevelInit()
        {
            _BatLevelThread = new Thread(BatLevelThread_Proc);
            _BatLevelThread.Priority = ThreadPriority.Lowest;
            // Background threads do not keep the process alive when the application exits.
            _BatLevelThread.IsBackground = true;
            _BatLevelThread.Start();
        }

        private void StartQQAndNumThread()
        {
            _QQAndNumThread = new Thread(QQAndNumThread_Proc);
            _QQAndNumThread.Priority = ThreadPriority.Lowest;
            _QQAndNumThread.IsBackground = true;
            _QQAndNumThread.Start();
        }

        private void BatLevelThread_Proc()
        {
            while (true)
            {
                _setBatLevel.WaitOne();
                // A conn_index of -1 means there is no connected device, so that round queues
                // nothing and only sleeps.
                int idx = NavigationViewModel.Instance.conn_index;
                if (idx != -1)
                {
                    try
                    {
                        var w = NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr;
                        // The request goes into the slot at writeAddr of a 512-slot ring, using
                        // the first two bytes of that row.
                        NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[w, 0] = 0x08;
                        NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[w, 1] = 0xB1;
                        NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                        // The index wraps around, so a writeAddr of 511 goes to 512 and then back
                        // to 0.
                        NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                    }
                    catch (IndexOutOfRangeException)
                    {
                    }
                }
                Thread.Sleep(1500);
            }
        }

        private void QQAndNumThread_Proc()
        {
            while (true)
            {
                _setQQAndNum.WaitOne();
                // The comparisons skip the setters, and their change notifications, when a value
                // already holds its constant, which is the usual case on this 123 ms loop.
                if (Group_Num != 233721336) Group_Num = 233721336;
                if (Group_Num2 != 100378802) Group_Num2 = 100378802;
                if (Group_Num3 != 976205790) Group_Num3 = 976205790;
                Thread.Sleep(123);
            }
        }

    }
}
