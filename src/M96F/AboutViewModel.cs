/*
 * Backs the About page. On open it starts or resumes two low-priority background loops and the
 * base page thread, and on unload it pauses the two loops. The battery loop and PageThread_Proc
 * both append report rows to the connected device's send ring under the shared sendLock, so their
 * writes to a row never interleave. The third loop holds the three group numbers at fixed values
 * for binding. The device ID and channel are read from and written to
 * NavigationViewModel.Instance.g24.
 */
using System;
using System.Threading;
using System.Collections.Concurrent;
using RenraDex.Helpers;
using System.Windows;
using RenraDex.Protocol;
using System.Windows.Media.Effects;
using System.IO.Ports;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.M96F
{
    public class AboutViewModel : ViewModelBase
    {
        //singledon instance
        private static AboutViewModel _instance = null;

        /// <summary>
        /// Created once by BatLevelInit on the first OPEN. PageCmd_Execute checks it for null, so
        /// later opens only signal BatLevelThreadON.
        /// </summary>
        private Thread BatLevelThread;
        private Thread LagTestTimeThread;
        /// <summary>
        /// Gate for BatLevelProc. Set on OPEN lets the loop run its passes, and Reset on unload
        /// makes it block at WaitOne before its next pass.
        /// </summary>
        private ManualResetEvent BatLevelThreadON = new ManualResetEvent(false);
        /// <summary>
        /// Static, so it is shared by every instance. It serialises the row writes that
        /// PageThread_Proc and BatLevelProc make to the send ring.
        /// </summary>
        private static readonly object sendLock = new object();
        /// <summary>
        /// Gate for LagTestTimeProc, used the same way as BatLevelThreadON: Set on OPEN, Reset on
        /// unload.
        /// </summary>
        private ManualResetEvent LagTestTimeThreadON = new ManualResetEvent(false);

        public AboutViewModel()
        {
        }

        /// <summary>
        /// Creates the instance lazily on first read. The setter lets another object replace it,
        /// after which the getter returns that object.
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
            set { _instance = value; }
        }


        private bool isNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return isNaviEnabled; }
            set
            {
                isNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }

        /// <summary>
        /// Formats g24.addr as uppercase hex padded to two digits, so an addr of 10 reads as "0A".
        /// COPY_ID puts this string on the clipboard. No change notification is raised for it.
        /// </summary>
        public string G24ID
        {
            get
            {
                return NavigationViewModel.Instance.g24.addr.ToString("X2");
            }
            
        }
        public byte G24_Channel
        {
            get
            {
                return NavigationViewModel.Instance.g24.channel;
            }
            // Only a real change writes the channel and increments newTaskID; assigning the
            // current value does nothing. PageThread_Proc sends this value in column 2 of its row.
            set
            {
                if(NavigationViewModel.Instance.g24.channel != value)
                {
                    NavigationViewModel.Instance.g24.channel = value;
                    newTaskID++;
                }
            }
        }

        private string bat_level = "";
        public string Bat_Level
        {
            get
            {
                return bat_level;
            }
            set
            {
                bat_level = value;
                OnPropertyChanged("Bat_Level");
            }
        }

        private uint group_num;
        public uint Group_Num
        {
            get { return group_num; }
            set
            {
                group_num = value;
                OnPropertyChanged("Group_Num");
            }
        }
        private uint group_num2;
        public uint Group_Num2
        {
            get { return group_num2; }
            set
            {
                group_num2 = value;
                OnPropertyChanged("Group_Num2");
            }
        }
        private uint group_num3;
        public uint Group_Num3
        {
            get { return group_num3; }
            set
            {
                group_num3 = value;
                OnPropertyChanged("Group_Num3");
            }
        }
        private uint qq_num;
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
        /// Loading the page runs the OPEN branch of PageCmd_Execute.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Resetting the gates pauses both loops at their next WaitOne. The threads keep
            // existing and resume on the next OPEN.
            BatLevelThreadON.Reset();
            LagTestTimeThreadON.Reset();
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
            // The parse ignores case, so "open" matches OPEN. A non-string parameter, or a name
            // not in AboutPageCmd, throws.
            AboutPageCmd _cmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);

            switch (_cmd)
            {
                case AboutPageCmd.OPEN:
                    {
                        // Each thread is started only once; later opens just re-signal its gate.
                        if (BatLevelThread == null)
                        {
                            BatLevelInit();
                        }
                        BatLevelThreadON.Set();

                        // Starts the base page thread with 30 when tPage does not exist yet.
                        // mre.Set is then called on every open, the same pattern as the two gates
                        // of this class.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        if (LagTestTimeThread == null)
                        {
                            LagTestTimeInit();
                        }
                        LagTestTimeThreadON.Set();
                        IsEnabled = true;
                        break;
                    }

                case AboutPageCmd.COPY_ID:
                    {
                        System.Windows.Clipboard.SetDataObject(G24ID); 
                        break;
                    }

                case AboutPageCmd.LAG_TEST:
                    {
                        NavigationViewModel.Instance.LAG_TEST_CMD();
                        break;
                    }
            }
        }

        //thread init
        public void BatLevelInit()
        {
            BatLevelThread = new Thread(BatLevelProc);
            // Lowest priority and background, so the loop yields to other work and does not keep
            // the process alive when the app exits.
            BatLevelThread.Priority = ThreadPriority.Lowest;
            BatLevelThread.IsBackground = true;
            BatLevelThread.Start();
        }

        private void LagTestTimeInit()
        {
            LagTestTimeThread = new Thread(LagTestTimeProc);
            LagTestTimeThread.Priority = ThreadPriority.Lowest;
            LagTestTimeThread.IsBackground = true;
            LagTestTimeThread.Start();
        }
        //thread
        public override void PageThread_Proc()
        {
            // The lock covers the whole if, so the column writes and the index advance form one
            // row that BatLevelProc cannot split. With no connection (conn_index -1) nothing is
            // queued.
            lock (sendLock)
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout: column 0 is 8, column 1 is 15, and column 2 is the current
                // G24_Channel.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 15;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = G24_Channel;
                // Moves the write index forward around a 512-row ring. For example, 511 becomes 0.
                // The other writers in this file use the same wrap and the same lock.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++; NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

        }
        private void BatLevelProc()
        {
            while (true)
            {
                BatLevelThreadON.WaitOne();

                // The connection index is read once per pass, so every access in this row uses the
                // same fastConnList entry even if conn_index changes meanwhile.
                var idx = NavigationViewModel.Instance.conn_index;
                lock (sendLock)
                if (idx != -1)
                {
                    // Queues a two-column row, 8 then 177, about every 1.5 seconds while the gate
                    // is open.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 8;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 177;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++; NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                // Sleeping outside the lock means PageThread_Proc never waits on this pause.
                Thread.Sleep(1500);
            }

        }

        private void LagTestTimeProc()
        {
            while (true)
            {
                LagTestTimeThreadON.WaitOne();

                // Each value is written only when it differs, so OnPropertyChanged fires on the
                // first pass and afterwards only if something else changed the number. The loop
                // re-checks every 123 ms while its gate is open.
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
