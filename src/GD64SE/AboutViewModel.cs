/*
 * Backs an about page whose work runs on two low-priority background loops, each gated by a
 * manual-reset event. Opening the page starts the threads once and sets both gates. While its gate
 * is set, one loop queues a two-byte command into the selected connection's send ring buffer every
 * 1.5 seconds, and the other keeps three numeric properties at fixed values. Unloading resets both
 * gates, which parks the loops instead of ending them, so a later open only sets the gates again.
 * Property setters raise change notifications through the base class.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.GD64SE
{
    public class AboutViewModel : ViewModelBase
    {
        /// <summary>
        /// Backs the Instance singleton; it is created on first read and can be replaced through
        /// the setter.
        /// </summary>
        private static AboutViewModel instance = null;
        private uint group_num = 0;    //群数   
        private uint group_num2 = 0; //群数2
        private uint group_num3 = 0; //群数3
        private uint qq_num = 0;   //qq号
        private bool isNaviEnabled = true;  //界面使能
        private System.Threading.Thread thread;
        private string bat_Level = "";
        private System.Threading.Thread thread2;
        /// <summary>
        /// Manual-reset gates: once Set, the loop passes WaitOne on every pass; after Reset, it
        /// blocks there until the next Set.
        /// </summary>
        System.Threading.ManualResetEvent evReadBatData = new System.Threading.ManualResetEvent(false);
        System.Threading.ManualResetEvent evReadFwData = new System.Threading.ManualResetEvent(false);

        public AboutViewModel()
        {
        }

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

        //界面使能
        public bool IsNaviEnabled
        {
            get { return isNaviEnabled; }
            set
            {
                isNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }

        public string Bat_Level
        {
            get { return bat_Level; }
            set
            {
                bat_Level = value;
                OnPropertyChanged("Bat_Level");
            }
        }

        public uint Group_Num
        {
            get { return group_num; }
            set
            {
                group_num = value;
                OnPropertyChanged("Group_Num");
            }
        }

        public uint Group_Num2
        {
            get { return group_num2; }
            set
            {
                group_num2 = value;
                OnPropertyChanged("Group_Num2");
            }
        }

        public uint Group_Num3
        {
            get { return group_num3; }
            set
            {
                group_num3 = value;
                OnPropertyChanged("Group_Num3");
            }
        }

        //QQ号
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
            // Page load goes through PageCmd, so it follows the same start-up path as an explicit
            // OPEN command.
            this.PageCmd.Execute("OPEN");
        }
        //页面跳出
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Resetting parks both loops at their next WaitOne; the threads stay alive and resume
            // on the next OPEN.
            evReadFwData.Reset();
            evReadBatData.Reset();
            if (CurPage != null)
            {
                CurPage = null;
            }
            base.UnloadedCmd_Execute(parameter);
        }
        //命令验证
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" also maps to OPEN; a non-string parameter or an
            // unknown name throws, and any command other than OPEN does nothing.
            AboutPageCmd cmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);
            if (cmd == AboutPageCmd.OPEN)
            {
                // Each thread is created only on the first OPEN, because its field stays non-null
                // afterwards.
                if (thread == null)
                {
                    BatLevelInit();
                }
                evReadBatData.Set();
                if (thread2 == null)
                {
                    ReadFwInit();
                }
                evReadFwData.Set();
                IsEnabled = true;
            }
        }

        public void BatLevelInit()
        {
            thread = new System.Threading.Thread(new System.Threading.ThreadStart(thread_KBBatCheck));
            thread.Priority = System.Threading.ThreadPriority.Lowest;
            // As a background thread it does not keep the process alive, since its loop never
            // returns.
            thread.IsBackground = true;
            thread.Start();
        }
        private void ReadFwInit()
        {
            thread2 = new System.Threading.Thread(new System.Threading.ThreadStart(thread_KBReadFw));
            thread2.Priority = System.Threading.ThreadPriority.Lowest;
            thread2.IsBackground = true;
            thread2.Start();
        }

        private void thread_KBBatCheck()
        {
            while (true)
            {
                evReadBatData.WaitOne();

                /* read battery command */
                var idx = NavigationViewModel.Instance.conn_index;
                // An index of -1 means no connection is selected, so the write is skipped but the
                // pass still sleeps.
                if (idx != -1)
                {
                    // Writes both command bytes into the row at writeAddr before advancing the
                    // index.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 0xb1;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    // Wraps the 512-slot ring index, for example 511 + 1 becomes 0.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }

                // While the gate stays set, this queues about one command every 1.5 seconds.
                System.Threading.Thread.Sleep(1500);
            }
        }

        private void thread_KBReadFw()
        {
            while (true)
            {
                evReadFwData.WaitOne();

                // Comparing before assigning means notifications fire only when a value differs,
                // so after the first pass the loop raises none.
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
                // The short pause keeps the loop from spinning while its gate stays set.
                System.Threading.Thread.Sleep(123);
            }
        }
    }
}
