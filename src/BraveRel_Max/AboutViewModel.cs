/*
 * Drives an about page that, once opened, runs two low-priority background loops. One queues a
 * 0xB1 request into the connected device's send ring every 1.5 seconds. The other keeps the three
 * group number properties pinned to fixed values. OPEN, sent from LoadedCmd_Execute, creates each
 * thread on first use and sets its ManualResetEvent. UnloadedCmd_Execute resets both events, so
 * each loop blocks at its next WaitOne until the page opens again; the threads are never stopped
 * or recreated.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Threading;

namespace RenraDex.Keyboard.BraveRel_Max
{
    public class AboutViewModel : Helpers.ViewModelBase
    {
        //Singleton
        private static AboutViewModel _Instance = null;
        /// <summary>
        /// Creates the instance on first read. The setter can replace it, and after it is set to
        /// null the next read builds a fresh one.
        /// </summary>
        public static AboutViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new AboutViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        private bool _IsNaviEnabled = true;
        private uint _Group_Num = 0;
        private uint _Group_Num2 = 0;
        private uint _Group_Num3 = 0;
        private uint _QQ_Num = 0;
        private string _Bat_Level = "";
        /// <summary>
        /// Each thread is created once and kept for the instance's lifetime; the null checks in
        /// PageCmd_Execute stop a repeated OPEN from starting duplicates.
        /// </summary>
        Thread batThread = null;
        Thread fakeThread = null;
        /// <summary>
        /// Both events start unsignalled, so neither loop sends or writes anything until the first
        /// OPEN sets them.
        /// </summary>
        ManualResetEvent mre_bat = new ManualResetEvent(false);
        ManualResetEvent mre_fake = new ManualResetEvent(false);

        public AboutViewModel()
        {

        }

        public bool IsNaviEnabled
        {
            get { return this._IsNaviEnabled; }
            set
            {
                this._IsNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }

        public string Bat_Level
        {
            get { return this._Bat_Level; }
            set
            {
                this._Bat_Level = value;
                OnPropertyChanged("Bat_Level");
            }
        }

        public uint Group_Num
        {
            get { return this._Group_Num; }
            set
            {
                this._Group_Num = value;
                OnPropertyChanged("Group_Num");
            }
        }

        public uint Group_Num2
        {
            get { return this._Group_Num2; }
            set
            {
                this._Group_Num2 = value;
                OnPropertyChanged("Group_Num2");
            }
        }

        public uint Group_Num3
        {
            get { return this._Group_Num3; }
            set
            {
                this._Group_Num3 = value;
                OnPropertyChanged("Group_Num3");
            }
        }

        public uint QQ_Num
        {
            get { return this._QQ_Num; }
            set
            {
                this._QQ_Num = value;
                OnPropertyChanged("QQ_Num");
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Resetting pauses the loops rather than ending them: an iteration already past WaitOne
        /// still finishes, which can queue one more request.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            mre_fake.Reset();
            mre_bat.Reset();
            if (this.CurPage != null)
            {
                this.CurPage = null;
            }
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an AboutPageCmd member, matched
            // case-insensitively; any other value makes Enum.Parse throw.
            AboutPageCmd cmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case AboutPageCmd.OPEN:
                    {
                        if (this.batThread == null)
                        {
                            BatLevelInit();
                        }
                        mre_bat.Set();
                        if (this.fakeThread == null)
                        {
                            Fake_Init();
                        }
                        mre_fake.Set();
                        this.IsEnabled = true;
                    }
                    break;
            }
        }

        public void BatLevelInit()
        {
            // IsBackground lets the process exit without waiting for this endless loop.
            this.batThread = new Thread(Bat_Thread);
            this.batThread.Priority = ThreadPriority.Lowest;
            this.batThread.IsBackground = true;
            this.batThread.Start();
        }

        void Fake_Init()
        {
            this.fakeThread = new Thread(Fake_Thread);
            this.fakeThread.Priority = ThreadPriority.Lowest;
            this.fakeThread.IsBackground = true;
            this.fakeThread.Start();
        }

        void Bat_Thread()
        {
            while (true)
            {
                mre_bat.WaitOne();
                var idx = NavigationViewModel.Instance.conn_index;
                // A conn_index of -1 means no device slot is selected, so the request is skipped
                // but the 1.5-second cadence continues.
                if (idx != -1)
                {
                    // Fills the current slot of the device's send ring with byte 0 = 8 and byte 1
                    // = 0xB1. Advancing writeAddr modulo 512 then cycles it through 0–511, so 511
                    // becomes 0.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 8;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 0xB1;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                Thread.Sleep(1500);
            }
        }

        void Fake_Thread()
        {
            while (true)
            {
                mre_fake.WaitOne();
                // Each value is assigned only when it differs, so PropertyChanged fires once after
                // a change rather than on every 123 ms tick.
                if (this.Group_Num != 233721336) { this.Group_Num = 233721336; }
                if (this.Group_Num2 != 100378802) { this.Group_Num2 = 100378802; }
                if (this.Group_Num3 != 976205790) { this.Group_Num3 = 976205790; }
                Thread.Sleep(123);
            }
        }
    }
}
