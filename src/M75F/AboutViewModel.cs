/*
 * Drives the device information page. It shows the wireless address and channel. On OPEN it starts
 * two lowest-priority background loops and the base page thread. The first loop queues a two-byte
 * request into the active connection's 512-slot send ring every 1.5 s. The page thread queues the
 * current channel into the same ring. The second loop keeps three group numbers at fixed values.
 * Both ring writers hold the static _sendLock, so a slot's bytes and the write index change
 * together. Unloading resets the events, which parks the loops at their next wait rather than
 * ending them.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using Helpers;
using System.Threading;

namespace RenraDex.Keyboard.M75F {
    public class AboutViewModel : ViewModelBase {
        #region singleton
        private static AboutViewModel _instance = null;

        /// <summary>
        /// Creates the shared instance on first read; the setter lets another object replace it,
        /// and later reads return that replacement.
        /// </summary>
        public static AboutViewModel Instance {
            get {
                if (_instance == null) {
                    _instance = new AboutViewModel();
                }
                return _instance;
            }
            set {
                _instance = value;
            }
        }
        #endregion

        #region IsNaviEnabled
        private bool _IsNaviEnabled = true;
        public bool IsNaviEnabled {
            get {
                return _IsNaviEnabled;
            }
            set {
                _IsNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }
        #endregion

        /// <summary>
        /// Formats the shared g24 address as 16 uppercase hex digits, zero-padded: an addr of 0x1A
        /// reads as 000000000000001A. No change notification is raised, so bindings see a new
        /// address only when they read it again.
        /// </summary>
        public string G24ID {
            get {
                return NavigationViewModel.Instance.g24.addr.ToString("X16");
            }
        }

        /// <summary>
        /// Reads and writes the channel on the shared g24 object, so PageThread_Proc sends whatever
        /// value is current at each tick. newTaskID is bumped only on a real change; assigning the
        /// same channel leaves it alone.
        /// </summary>
        public byte G24_Channel {
            get {
                return NavigationViewModel.Instance.g24.channel;
            }
            set {
                if (NavigationViewModel.Instance.g24.channel != value) {
                    NavigationViewModel.Instance.g24.channel = value;
                    newTaskID++;
                }
            }
        }

        private string _Bat_Level = "";
        public string Bat_Level {
            get {
                return _Bat_Level;
            }
            set {
                _Bat_Level = value;
                OnPropertyChanged("Bat_Level");
            }
        }

        #region Group_Num
        private uint _Group_Num;
        public uint Group_Num {
            get {
                return _Group_Num;
            }
            set {
                _Group_Num = value;
                OnPropertyChanged("Group_Num");
            }
        }
        #endregion

        #region Group_Num2
        private uint _Group_Num2;
        public uint Group_Num2 {
            get {
                return _Group_Num2;
            }
            set {
                _Group_Num2 = value;
                OnPropertyChanged("Group_Num2");
            }
        }
        #endregion

        #region Group_Num3
        private uint _Group_Num3;
        public uint Group_Num3 {
            get {
                return _Group_Num3;
            }
            set {
                _Group_Num3 = value;
                OnPropertyChanged("Group_Num3");
            }
        }
        #endregion

        #region QQ_Num
        private uint _QQ_Num;
        public uint QQ_Num {
            get {
                return _QQ_Num;
            }
            set {
                _QQ_Num = value;
                OnPropertyChanged("QQ_Num");
            }
        }
        #endregion


        #region -------------Auto Generate LoadedCmd_Execute, UnloadedCmd_Execute, PageCmd_CanExecute, PageCmd_Execute method----
        public override void LoadedCmd_Execute(object parameter) {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Resetting both events makes BatteryHandle and InfoHandle block at their next WaitOne;
        /// the threads stay alive and resume on the next OPEN.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter) {
            _evtGetInfo.Reset();
            _evtIndWork.Reset();
            if (CurPage != null) {
                CurPage = null;
            }
        }

        public override bool PageCmd_CanExecute(object parameter) {
            return true;
        }

        public override void PageCmd_Execute(object parameter) {
            // Parsing ignores case, so "open" matches OPEN; a string naming no member throws, and
            // a non-string parameter fails the cast.
            AboutPageCmd type = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);
            switch (type) {
                case AboutPageCmd.OPEN: {
                        // Each thread is created only while its field is null, so a repeated OPEN
                        // reuses the running loops and only sets the events that release them.
                        if (_threadBatLevel == null) {
                            BatLevelInit();
                        }
                        _evtIndWork.Set();
                        if (tPage == null) {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        if (_threadInfo == null) {
                            InfoInit();
                        }
                        _evtGetInfo.Set();

                        IsEnabled = true;
                        break;
                    }
                case AboutPageCmd.COPY_ID: {
                        Clipboard.SetDataObject(G24ID);
                        break;
                    }
            }
        }
        #endregion

        #region 自定义方法
        Thread _threadBatLevel;

        private ManualResetEvent _evtIndWork = new ManualResetEvent(false);
        private ManualResetEvent _evtGetInfo = new ManualResetEvent(false);
        /// <summary>
        /// Static, so every instance shares one lock; each writer holds it while filling a slot and
        /// advancing writeAddr, so the two writers never fill the same slot.
        /// </summary>
        private static readonly object _sendLock = new object();


        /// <summary>
        /// A background thread does not keep the process alive on exit.
        /// </summary>
        public void BatLevelInit() {
            _threadBatLevel = new Thread(BatteryHandle);
            _threadBatLevel.Priority = ThreadPriority.Lowest; ;
            _threadBatLevel.IsBackground = true;
            _threadBatLevel.Start();
        }

        Thread _threadInfo;

        private void InfoInit() {
            _threadInfo = new Thread(InfoHandle);
            _threadInfo.Priority = ThreadPriority.Lowest; ;
            _threadInfo.IsBackground = true;
            _threadInfo.Start();
        }

        /// <summary>
        /// Queues one entry of 0x08, 0x0F and the current channel into the next send slot, then
        /// advances writeAddr modulo 512, so 511 becomes 0. A conn_index of -1 skips the write.
        /// </summary>
        public override void PageThread_Proc() {
            lock (_sendLock) {
                var idx = NavigationViewModel.Instance.conn_index;
                if (idx != -1) {
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 0x0F;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 2] = G24_Channel;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
            }
        }
        /// <summary>
        /// While _evtIndWork is set, queues a 0x08, 0xB1 entry every 1.5 s. The sleep sits outside
        /// the lock so the page thread can write meanwhile.
        /// </summary>
        private void BatteryHandle() {
            while (true) {
                _evtIndWork.WaitOne();
                lock (_sendLock) {
                    var idx = NavigationViewModel.Instance.conn_index;
                    if (idx != -1) {
                        NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 0x08;
                        NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 0xB1;
                        NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                    }
                }
                Thread.Sleep(1500);
            }

        }

        /// <summary>
        /// Polls every 123 ms while _evtGetInfo is set. Each number is assigned only when it
        /// differs, so its change notification fires once after start-up rather than on every pass.
        /// </summary>
        private void InfoHandle() {
            while (true) {
                _evtGetInfo.WaitOne();

                if (Group_Num != 233721336u) {
                    Group_Num = 233721336u;
                }
                if (Group_Num2 != 100378802u) {
                    Group_Num2 = 100378802u;
                }
                if (Group_Num3 != 976205790u) {
                    Group_Num3 = 976205790u;
                }
                Thread.Sleep(123);
            }
        }
        #endregion
    }
}
