/*
 * Drives the About page: it shows the device address, channel, battery text and three group
 * numbers, and while the page is open it queues command records into the connected device's send
 * ring. On open it starts a battery loop, a group-number loop and the base page thread, and reuses
 * them on later opens. The battery loop and the group-number loop block on reset_bat_event and
 * reset_av_event. OPEN sets those events and unload resets them, so the loops run only while the
 * page is shown. PageThread_Proc and the battery loop share sendBufLock, so each writes its record
 * and advances writeAddr as one step.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Net.NetworkInformation;

namespace RenraDex.Keyboard.M64F
{
    public class AboutViewModel : RenraDex.Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing store for Instance, created on the first get.
        /// </summary>
        private static AboutViewModel _Instance;
        private uint _Group_Num;
        private uint _Group_Num2;
        private uint _Group_Num3;
        private uint _QQ_Num;
        /// <summary>
        /// Battery polling thread; null until the first OPEN, after which it is reused rather than
        /// restarted.
        /// </summary>
        private Thread batTask;
        
        private bool _IsNaviEnabled = true;
        private string _Bat_Level = "";
        /// <summary>
        /// Gates BatTask_Thread: set on OPEN, reset on unload; it starts unsignalled, so nothing is
        /// queued before the page opens.
        /// </summary>
        private ManualResetEvent reset_bat_event = new ManualResetEvent(false);
        private ManualResetEvent reset_av_event = new ManualResetEvent(false);
        private Thread av_thread;
        /// <summary>
        /// Held by PageThread_Proc and BatTask_Thread while each writes a record and advances
        /// writeAddr, so their records never land in the same slot.
        /// </summary>
        private readonly object sendBufLock = new object();

        public AboutViewModel()
        {

        }
        /// <summary>
        /// Lazily creates one shared instance; the setter lets a caller replace it.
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

        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            set
            {
                _IsNaviEnabled = value;
                RaisePropertyChanged("IsNaviEnabled");
            }
        }

        public string G24ID
        {
            // Formats the device address as eight upper-case hex digits, zero-padded, e.g. 0x1A2B
            // gives "00001A2B".
            get { return (NavigationViewModel.Instance.g24.addr.ToString("X08")); }
        }

        public byte G24_Channel
        {
            get { return (NavigationViewModel.Instance.g24.channel); }
            set
            {
                // Only a real change bumps newTaskID, so writing the same channel again leaves it
                // untouched.
                if (NavigationViewModel.Instance.g24.channel != value)
                {
                    NavigationViewModel.Instance.g24.channel = value;
                    newTaskID++;
                }
            }
        }

        public string Bat_Level
        {
            get { return (_Bat_Level); }
            set
            {
                _Bat_Level = value;
                RaisePropertyChanged("Bat_Level");
            }
        }

        public UInt32 Group_Num
        {
            get { return (_Group_Num); }
            set { 
                _Group_Num = value;
                RaisePropertyChanged("Group_Num");
            }
        }

        public UInt32 Group_Num2
        {
            get { return (_Group_Num2); }
            set { _Group_Num2 = value;
            RaisePropertyChanged("Group_Num2");
            }
        }

        public UInt32 Group_Num3
        {
            get { return (_Group_Num3); }
            set { _Group_Num3 = value;
            RaisePropertyChanged("Group_Num3");
            }
        }

        public UInt32 QQ_Num
        {
            get { return (_QQ_Num); }
            set { 
                _QQ_Num = value;
                RaisePropertyChanged("QQ_Num");
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the view runs the same steps as the OPEN page command.
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Resetting both events makes the two loops block at their next WaitOne; the threads
            // stay alive, so the next OPEN only has to set the events again.
            reset_av_event.Reset(); reset_bat_event.Reset();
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
            // Parsing ignores case, so "open" and "OPEN" both match; a string naming no
            // AboutPageCmd throws, and a non-string parameter fails the cast.
            AboutPageCmd cmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case AboutPageCmd.OPEN:
                     // Threads are created on the first OPEN only; later opens just release them
                     // through their events.
                     if (batTask == null)
                    {
                        BatLevelInit();
                    }
                    reset_bat_event.Set();

                    if (tPage == null)
                    {
                        // Starts the base page thread with 30 only when none exists yet.
                        PageThreadInit(30);
                    }

                    // Signalled after the page thread is known to exist.
                    mre.Set();

                    if (av_thread == null)
                    {
                        AvCommandInit();
                    }
                    reset_av_event.Set();


                    IsEnabled = true;
                    
                    break;
                case AboutPageCmd.COPY_ID:
                    // Puts the same hex text that G24ID shows on the clipboard.
                    Clipboard.SetDataObject(G24ID); 
                    break;
                case AboutPageCmd.LAG_TEST:
                    NavigationViewModel.Instance.LAG_TEST_CMD();
                    break;
                default: break;
            }
        }

        public void BatLevelInit()
        {
            batTask = new Thread(BatTask_Thread);
            batTask.Priority = ThreadPriority.Lowest;
            batTask.IsBackground = true;
            batTask.Start();
        }

        private void AvCommandInit()
        {
            av_thread = new Thread(AvCommandThread);
            av_thread.Priority = ThreadPriority.Lowest;
            av_thread.IsBackground = true;
            av_thread.Start();

        }

        public override void PageThread_Proc()
        {
            // Writes one three-byte record, ending in the current channel, into the current slot
            // and advances writeAddr, all under sendBufLock; does nothing while conn_index is -1.
            lock (sendBufLock)
            {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0F;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = G24_Channel;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // writeAddr wraps at 512, e.g. 511 + 1 gives 0, so the ring uses slots 0 to 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
            }

        }

        private void BatTask_Thread()
        {
            while (true)
            {
                // Blocks here while the page is unloaded; once released, the loop queues one
                // two-byte record about every 1.5 s.
                reset_bat_event.WaitOne();
                lock (sendBufLock)
                {
                // conn_index is read once into idx so both bytes and the advance go to the same
                // connection even if the field changes meanwhile.
                var idx = NavigationViewModel.Instance.conn_index;
                if (idx != -1)
                {
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 0xB1;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                }
                Thread.Sleep(1500);
            }
        }

        private void AvCommandThread()
        {
            while (true)
            {
                // While released, reassigns the three group numbers every 123 ms, but only when a
                // value differs, so RaisePropertyChanged fires only on a real change.
                reset_av_event.WaitOne();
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
