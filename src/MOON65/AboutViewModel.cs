/*
 * Backs an about page that shows the G24 identifier and channel from the shared g24Config, a
 * battery level and state, and a set of group numbers. Opening the page creates the battery worker
 * and the group worker each only once, calls PageThreadInit when tPage is null, and then sets each
 * reset event so the loops run. Unloading resets the battery and group events, so those loops
 * block at their next wait. The battery loop and PageThread_Proc append short records under one
 * static lock to the send ring of the device at NavigationViewModel.Instance.conn_index, and
 * nothing is queued while that index is -1. Channel edits go into g24Config and increment
 * newTaskID.
 */
using Helpers;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.MOON65
{
    public class AboutViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance. The setter can replace it, and storing null makes
        /// the next read build a fresh instance.
        /// </summary>
        private static AboutViewModel instance;

        public static AboutViewModel Instance
        {
            get { if (instance == null) instance = new AboutViewModel(); return instance; }
            set { instance = value; }
        }

        /// <summary>
        /// Starts true. Every set raises IsNaviEnabled, even when the value is unchanged.
        /// </summary>
        private bool _isNaviEnabled = true;
   
        public bool IsNaviEnabled
        {
            get { return _isNaviEnabled; }
            set { _isNaviEnabled = value; OnPropertyChanged("IsNaviEnabled"); }
        }

        #region property
        public string G24ID
        {
            // Formats the address as uppercase hex with no prefix or padding, so an addr of 0x1A2B
            // reads "1A2B". COPY_ID puts this same string on the clipboard.
            get { return NavigationViewModel.Instance.g24Config.addr.ToString("X"); }
        }

        public byte G24_Channel
        {
            get { return NavigationViewModel.Instance.g24Config.channel; }
            set
            {
                // Only a real change is written into g24Config and increments newTaskID. Assigning
                // the same channel again does neither.
                if (NavigationViewModel.Instance.g24Config.channel != value)
                {
                    NavigationViewModel.Instance.g24Config.channel = value;
                    newTaskID++;
                }
            }
        }

        private string _Bat_Level = "";
        public string Bat_Level
        {
            get
            {
                return _Bat_Level;
            }
            set
            {
                // Because of this equality check, a repeated assignment raises no change
                // notification.
                if (_Bat_Level != value)
                {
                    _Bat_Level = value;
                    OnPropertyChanged("Bat_Level");
                }
            }
        }

        /// <summary>
        /// Holds this initial text until something assigns a new state.
        /// </summary>
        private string _BatState = "准备中";
        public string BatState
        {
            get
            {
                return _BatState;
            }
            set
            {
                if (_BatState != value)
                {
                    _BatState = value;
                    OnPropertyChanged("BatState");
                }
            }
        }

        private uint _Group_Num = 0;
        public uint Group_Num
        {
            get
            {
                return _Group_Num;
            }
            set
            {
                // Unlike Bat_Level and BatState, the group and QQ setters raise a notification on
                // every assignment. That is why group_msg_work compares before writing.
                _Group_Num = value;
                OnPropertyChanged("Group_Num");
            }
        }

        private uint _Group_Num2 = 0;
        public uint Group_Num2
        {
            get
            {
                return _Group_Num2;
            }
            set
            {
                _Group_Num2 = value;
                OnPropertyChanged("Group_Num2");
            }
        }
        private uint _Group_Num3 = 0;
        public uint Group_Num3
        {
            get
            {
                return _Group_Num3;
            }
            set
            {
                _Group_Num3 = value;
                OnPropertyChanged("Group_Num3");
            }
        }

        private uint _QQ_Num = 0;
        public uint QQ_Num
        {
            get
            {
                return _QQ_Num;
            }
            set
            {
                _QQ_Num = value;
                OnPropertyChanged("QQ_Num");
            }
        }
        
        #endregion

        #region cmd
        public override void LoadedCmd_Execute(object parameter)
        {
            // Passes OPEN as its number in digits rather than its name. Enum.Parse accepts a digit
            // string and maps it back to the same member.
            PageCmd.Execute(((int)(about_page_cmd.OPEN)).ToString());
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Resetting pauses the battery and group loops at their next WaitOne, but an iteration
            // already past the wait still finishes. The page thread's mre is not reset here.
            mre_groupMsg.Reset();
            mre_batt.Reset();
            if (CurPage != null)
                CurPage = null;
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing is case-insensitive. A string that names no member throws, and a non-string
            // parameter fails the cast.
            about_page_cmd cmd = (about_page_cmd)Enum.Parse(typeof(about_page_cmd), ((string)parameter), true);
            switch (cmd)
            {
                case about_page_cmd.OPEN:
                    // Each worker is created only while its field is still null. Reopening the
                    // page reuses the existing thread and only sets its event again.
                    if (battThread == null)
                        BatLevelInit();
                    mre_batt.Set();
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    if (groupMsgThread == null)
                        GroupMsgInit();

                    mre_groupMsg.Set();
                    IsEnabled = true;
                    break;
                case about_page_cmd.COPY_ID:
                    Clipboard.SetDataObject(G24ID);
                    break;
                case about_page_cmd.LAG_TEST:
                    NavigationViewModel.Instance.LAG_TEST_CMD();
                    break;
            }
        }
        #endregion

        #region page_thread
        public override void PageThread_Proc()
        {
            // The lock covers the whole if. The conn_index check, the three writes and the index
            // advance therefore happen as one step relative to batt_work.
            lock (sendBufLock)
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Each record is one row of sendBuf.data at writeAddr. Columns 0 and 1 hold fixed
                // command bytes, and column 2 holds the current G24_Channel.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0f;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = G24_Channel;
                // writeAddr advances and then wraps at 512, so slot 511 is followed by slot 0 (511
                // → 512 → 0).
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion

        public void BatLevelInit()
        {
            // A lowest-priority background thread, so it does not keep the process alive on its
            // own.
            battThread = new Thread(new ThreadStart(batt_work));
            battThread.Priority = ThreadPriority.Lowest;
            battThread.IsBackground = true;
            battThread.Start();
        }
        Thread battThread;
        Thread groupMsgThread;
        /// <summary>
        /// Both events start unsignalled, so a newly started worker blocks until PageCmd OPEN sets
        /// its event.
        /// </summary>
        ManualResetEvent mre_batt = new ManualResetEvent(false);
        ManualResetEvent mre_groupMsg = new ManualResetEvent(false);
        /// <summary>
        /// Static, so the lock is shared by every AboutViewModel instance, not just the singleton.
        /// </summary>
        private static readonly object sendBufLock = new object();
        private void GroupMsgInit()
        {
            groupMsgThread = new Thread(new ThreadStart(group_msg_work));
            groupMsgThread.Priority = ThreadPriority.Lowest;
            groupMsgThread.IsBackground = true;
            groupMsgThread.Start();
        }

        private void batt_work()
        {
            while (true)
            {
                mre_batt.WaitOne();
                // conn_index is read once before locking. The check and all the writes below then
                // use the same device index even if the shared value changes in the meantime.
                var idx = NavigationViewModel.Instance.conn_index;
                lock (sendBufLock)
                if (idx != -1)
                {
                    // A two-byte record. Column 0 holds the same leading byte as the channel
                    // record, column 1 a different command byte, and no payload follows.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 0xb1;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                // Repeats every 1.5 s while the event is set, even when no device is connected and
                // nothing is queued.
                Thread.Sleep(1500);
            }
        }
        private void group_msg_work()
        {
            while (true)
            {
                // Compares before assigning because these setters always notify. After the first
                // pass the values match, so each later pass, 123 ms apart, raises nothing.
                mre_groupMsg.WaitOne();
                /* QQ群 */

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
