/*
 * Drives a page that, once opened, runs two lowest-priority background loops, each gated by its
 * own manual-reset event. One loop queues a two-byte command into the send ring buffer of the
 * current connection from NavigationViewModel every 1.5 s. The other keeps three bound number
 * properties at fixed values. Loading the page sends OPEN, which creates each thread on first use
 * and sets both events. Unloading resets the events, so the loops block at their next wait, and a
 * later OPEN resumes the same threads.
 */
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace RenraDex.Keyboard.GD64S
{
    public class AboutViewModel : Helpers.ViewModelBase
    {
        static AboutViewModel instance;
        /// <summary>
        /// Lazily creates the shared instance on first read; the setter replaces whatever instance
        /// later reads return.
        /// </summary>
        public static AboutViewModel Instance
        {
            get
            {
                if (instance == null) 
                {
                    instance = new AboutViewModel();
                }

                return instance;
            }
            set
            {
                instance = value;
                

            }
        }

        public bool IsNaviEnabled
        {
            get { return naviEnabled; }
            set
            {
               
                naviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }

        /// <summary>
        /// Navigation starts enabled, and the bound text starts empty rather than null.
        /// </summary>
        bool naviEnabled = true;
        string bat_level = "";

        public string Bat_Level
        {
            get { return bat_level; }
            set
            {
                bat_level = value;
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

        /// <summary>
        /// The events start unsignaled, so each loop blocks at WaitOne until OPEN sets its event.
        /// </summary>
        ManualResetEvent thrAboutConnectEvent = new ManualResetEvent(false);
        ManualResetEvent thrAboutGroupNumEvent = new ManualResetEvent(false);

        /// <summary>
        /// After the first start these fields stay non-null, so OPEN creates each thread at most
        /// once.
        /// </summary>
        Thread thrAboutConnect;
        Thread thrAboutGroupNum;

        public AboutViewModel()
        {
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load goes through PageCmd, which ends up in PageCmd_Execute with "OPEN".
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Resetting pauses the loops after their current pass; the threads themselves keep
            // running.
            thrAboutGroupNumEvent.Reset();
            thrAboutConnectEvent.Reset();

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
            // Parsing ignores case, so "open" also matches; a string that names no AboutPageCmd
            // value throws, and only OPEN is handled.
            switch ((AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true))
            {
                case AboutPageCmd.OPEN:
                    // The thread is started before its event is set, and it simply waits until Set
                    // runs just below.
                    if (thrAboutConnect == null) 
                    {
                        BatLevelInit();
                    }

                    thrAboutConnectEvent.Set();


                    if (thrAboutGroupNum == null) 
                    {
                        GroupNumGetThreadInit();
                    }

                    thrAboutGroupNumEvent.Set();



                    IsEnabled = true;
                    break;
            }
        }
        public void BatLevelInit()
        {
            thrAboutConnect = new Thread(BatLevelGetThread);
            thrAboutConnect.Priority = ThreadPriority.Lowest;
            // Background threads don't keep the process alive when the application exits.
            thrAboutConnect.IsBackground = true;
            thrAboutConnect.Start();
        }
        void GroupNumGetThreadInit()
        {
            thrAboutGroupNum = new Thread(GroupNumGetThread);
            thrAboutGroupNum.Priority = ThreadPriority.Lowest;
            thrAboutGroupNum.IsBackground = true;
            thrAboutGroupNum.Start();
        }

        void BatLevelGetThread()
        {
            while (true) 
            {
                // While the event stays set, WaitOne returns at once, so each pass runs about
                // every 1500 ms.
                thrAboutConnectEvent.WaitOne();
                // conn_index is read once, so a disconnect between the check and the writes can't
                // make them index the list with -1.
                var idx = NavigationViewModel.Instance.conn_index;
                if (idx != -1)
                {
                    // Each request writes two bytes into columns 0 and 1 of row writeAddr in the
                    // two-dimensional send buffer.
                    NavigationViewModel.Instance.fastConnList[idx].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].
                        hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[idx].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].
                        hidDev.sendBuf.writeAddr, 1] = 0xB1;

                    // The write index advances and wraps at 512, for example 511 becomes 512 and
                    // then 0, so the buffer is used as a ring.
                    NavigationViewModel.Instance.fastConnList[idx].
                        hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].
                        hidDev.sendBuf.writeAddr %= 512; 

                }


                Thread.Sleep(1500);
            }
        }

        void GroupNumGetThread()
        {
            while (true)
            {
                thrAboutGroupNumEvent.WaitOne();
                // Comparing first means PropertyChanged fires only when a value actually differs,
                // not on every 123 ms pass.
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
    }
}
