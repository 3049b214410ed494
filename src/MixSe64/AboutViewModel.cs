/*
 * Backs the About page: exposes the values its view binds to, and while the page is open runs
 * background loops that queue short commands into the active connection's send ring buffer and
 * hold the group-number properties at fixed values. Opening the page through PageCmd "OPEN" starts
 * each thread once and signals its event. Unloading resets the events, so the loops block again
 * without being torn down. Every writer into sendBuf holds the static sendLock, so writing a row
 * and advancing writeAddr happen as one step.
 */
using System;
using System.Windows;

namespace RenraDex.Keyboard.MixSe64 {
    public class AboutViewModel : Helpers.ViewModelBase {

        /// <summary>
        /// Created on the first read of Instance. The setter can replace it, and the public
        /// constructor means other instances can also exist.
        /// </summary>
        private static AboutViewModel _instance = null;
        public static AboutViewModel Instance {
            get {
                if( _instance == null )
                    _instance = new AboutViewModel();
                return _instance;
            }
            set {
                _instance = value;
            }
        }
        private uint group_num;
        private uint group_num2;
        private uint group_num3;
        private uint qq_num;

        private System.Threading.Thread batThread;
        private System.Threading.Thread wakeupThread;
        /// <summary>
        /// Static, so every instance serialises its writes into the shared send buffer through the
        /// same lock.
        /// </summary>
        private static readonly object sendLock = new object();
        private bool isNaviEnabled = true;
        private string bat_level = "";
        /// <summary>
        /// watchMre1 gates WakeupThread_Proc and watchMre2 gates BatLevel_Thread. Both start
        /// unsignalled, are set on OPEN and reset on unload, so each loop runs only while the page
        /// is open.
        /// </summary>
        private System.Threading.ManualResetEvent watchMre1 = new System.Threading.ManualResetEvent( false );
        private System.Threading.ManualResetEvent watchMre2 = new System.Threading.ManualResetEvent( false );

        public AboutViewModel() { }
        
        public bool IsNaviEnabled {
            get {
                return isNaviEnabled;
            }
            set {
                isNaviEnabled = value;
                RaisePropertyChanged("IsNaviEnabled");
            }
        }
        /// <summary>
        /// Formats the connection address as eight zero-padded uppercase hex digits, so 0x1A2B
        /// becomes "00001A2B". COPY_ID puts this text on the clipboard.
        /// </summary>
        public string G24ID {
            get {
                return NavigationViewModel.Instance.g24Config.addr.ToString("X8");
            }
        }
        public byte G24_Channel {
            get {
                return NavigationViewModel.Instance.g24Config.channel;
            }
            set {
                // Only a real change increments newTaskID. This setter raises no property-changed
                // notification.
                if( NavigationViewModel.Instance.g24Config.channel != value ) {
                    NavigationViewModel.Instance.g24Config.channel = value;
                    ++newTaskID;
                }
            }
        }
        public string Bat_Level {
            get {
                return bat_level;
            }
            set {
                bat_level = value;
                RaisePropertyChanged("Bat_Level");
            }
        }
        public uint Group_Num {
            get {
                return this.group_num;
            }
            set {
                this.group_num = value;
                RaisePropertyChanged("Group_Num");
            }
        }
        public uint Group_Num2 {
            get {
                return this.group_num2;
            }
            set {
                this.group_num2 = value;
                RaisePropertyChanged( "Group_Num2" );
            }
        }
        public uint Group_Num3 {
            get {
                return this.group_num3;
            }
            set {
                this.group_num3 = value;
                RaisePropertyChanged( "Group_Num3" );
            }
        }
        public uint QQ_Num {
            get {
                return qq_num;
            }
            set {
                qq_num = value;
                RaisePropertyChanged("QQ_Num");
            }
        }

        public override void LoadedCmd_Execute( object parameter ) {
            // Loading the page always goes through the OPEN path, so the threads and events are
            // set up the same way on every load.
            PageCmd.Execute( "OPEN" );
        }

        public override void UnloadedCmd_Execute( object parameter ) {
            // Resetting both events makes each loop block at its next WaitOne. A loop that is
            // already past WaitOne finishes its current pass first.
            watchMre2.Reset();
            watchMre1.Reset();

            if( CurPage != null ) {
                CurPage = null;
            }
        }

        public override bool PageCmd_CanExecute( object parameter ) {
            return true;
        }

        public override void PageCmd_Execute( object parameter ) {
            // The name is matched case-insensitively, so "open" also works. A name outside
            // AboutPageCmd makes Enum.Parse throw, and a non-string parameter fails the cast.
            switch( (AboutPageCmd)Enum.Parse( typeof( AboutPageCmd ), (string)parameter, true ) ) {
                case AboutPageCmd.OPEN:

                    // Because each thread is created only while its field is null, it starts at
                    // most once. Later OPENs only set the events.
                    if( batThread == null ) {
                        BatLevelInit();
                    }
                    watchMre1.Set();
                    if( tPage == null ) {
                        PageThreadInit( 30 );
                    }
                    mre.Set();
                    if( wakeupThread == null ) {
                        WakeupThreadInit();
                    }
                    watchMre2.Set();
                    IsEnabled = true;
                    break;
                case AboutPageCmd.COPY_ID:
                    Clipboard.SetDataObject( G24ID );
                    break;
            }

        }
        /// <summary>
        /// Starts a lowest-priority background thread running WakeupThread_Proc. Being a background
        /// thread, it does not keep the process alive after the foreground threads end.
        /// </summary>
        public void BatLevelInit() {
            batThread = new System.Threading.Thread( WakeupThread_Proc );
            batThread.Priority = System.Threading.ThreadPriority.Lowest;
            batThread.IsBackground = true;
            batThread.Start();
        }
        /// <summary>
        /// Same setup, for the thread running BatLevel_Thread.
        /// </summary>
        private void WakeupThreadInit() {
            wakeupThread = new System.Threading.Thread( BatLevel_Thread );
            wakeupThread.Priority = System.Threading.ThreadPriority.Lowest;
            wakeupThread.IsBackground = true;
            wakeupThread.Start();
        }


        /// <summary>
        /// Queues one three-byte command (0x08, 0x0F, then the current G24_Channel) into the row at
        /// writeAddr of the send buffer of fastConnList[conn_index], then advances writeAddr.
        /// Nothing is queued when conn_index is -1.
        /// </summary>
        public override void PageThread_Proc() {
            lock( sendLock )
            if( NavigationViewModel.Instance.conn_index != -1 ) {
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.writeAddr, 1] = 0x0F;
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.writeAddr, 2] = this.G24_Channel;

                // writeAddr wraps at 512, making the buffer a ring of 512 rows: 511 goes to 512
                // and then to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        private void WakeupThread_Proc() {
            while( true ) {
                watchMre1.WaitOne();
                // The index is read once per pass, so every write in that pass targets the same
                // list entry.
                var idx = NavigationViewModel.Instance.conn_index;
                lock( sendLock )
                if( idx != -1 ) {
                    // Queues the two-byte command 0x08, 0xB1. Each pass, whether it queued
                    // anything or not, ends with a 3000 ms sleep.
                    NavigationViewModel.Instance.
                        fastConnList[idx].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].
                        hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.
                        fastConnList[idx].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].
                        hidDev.sendBuf.writeAddr, 1] = 0xB1;

                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                System.Threading.Thread.Sleep(3000);
            }
        }

        private void BatLevel_Thread() {
            while( true ) {
                // While the page is open, each pass rewrites a group-number property only if it
                // differs from its fixed value. A change notification is therefore raised only
                // when a value is actually replaced, and the pass repeats after a 123 ms sleep.
                watchMre2.WaitOne();

                if( Group_Num != 233721336 ) {
                    Group_Num = 233721336;
                }
                if( Group_Num2 != 100378802 ) {
                    Group_Num2 = 100378802;
                }
                if (Group_Num3 != 976205790)
                {
                    Group_Num3 = 976205790;
                }
                System.Threading.Thread.Sleep( 123 );
            }
        }

    }
}
