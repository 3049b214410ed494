/*
 * Backs an about page through one shared instance that runs two lowest-priority background loops
 * once the page opens. An OPEN page command starts each thread the first time and sets its
 * ManualResetEvent. Unloading resets both events, which parks the loops at their next WaitOne
 * until OPEN comes again. The Bat_Level loop queues a two-byte request into the connected device's
 * 512-row send ring every 1.5 s. The label loop reasserts three group numbers every 123 ms and
 * raises a change notification only when a value differs.
 */
using System;
using System.Threading;

namespace RenraDex.Keyboard.SK108
{
    public class AboutViewModel : RenraDex.Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for the shared instance, which the getter creates on first read and the
        /// setter can replace.
        /// </summary>
        private static AboutViewModel instance;

        private uint _group_nem = 0;
        private uint _group_nem2 = 0;
        private uint _group_nem3 = 0;
        private uint _QQ_Num = 0;
        private Thread battery_thread;
        private Thread lableffect_thread;
        //是否可用鼠标滚轮滚动导航栏
        private bool _IsNaviEnabled = true;
        private string _Bat_Level = "";

        /// <summary>
        /// Both events start unsignaled, so each worker thread blocks at its first WaitOne until an
        /// OPEN command sets its event. Resetting them pauses the loops but does not end them.
        /// </summary>
        private ManualResetEvent mre_bat = new ManualResetEvent(false);
        private ManualResetEvent mre_lable = new ManualResetEvent(false);

        public AboutViewModel() { }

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
            get { return _IsNaviEnabled; }
            set
            {
                _IsNaviEnabled = value;
                OnPropertyChanged(DynaStr.info44);
            }
        }
        public string Bat_Level
        {
            get { return _Bat_Level; }
            set
            {
                _Bat_Level = value;
                OnPropertyChanged(DynaStr.info47);
            }
        }
        public uint Group_Num
        {
            get { return _group_nem; }
            set
            {
                _group_nem = value;
                OnPropertyChanged(DynaStr.info24);
            }
        }
        public uint Group_Num2
        {
            get { return _group_nem2; }
            set
            {
                _group_nem2 = value;
                OnPropertyChanged(DynaStr.info25);
            }
        }
        public uint Group_Num3
        {
            get { return _group_nem3; }
            set
            {
                _group_nem3 = value;
                OnPropertyChanged(DynaStr.info26);
            }
        }
        public uint QQ_Num
        {
            get { return _QQ_Num; }
            set
            {
                _QQ_Num = value;
                OnPropertyChanged(DynaStr.info48);
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading goes through PageCmd_Execute with DynaStr.info36, which must parse as an
            // AboutPageCmd name.
            PageCmd.Execute(DynaStr.info36);
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Resetting the events makes each worker thread block on its next WaitOne. The threads
            // stay alive and resume when OPEN sets the events again.
            mre_lable.Reset();
            mre_bat.Reset();
            if (CurPage != null)
                CurPage = null;
            base.UnloadedCmd_Execute(parameter);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string that names an AboutPageCmd member, matched without
            // regard to case. Any other string makes Enum.Parse throw.
            AboutPageCmd cmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), ((string)parameter), true);
            switch (cmd)
            {
                case AboutPageCmd.OPEN:
                    // Each thread is created only once. A later OPEN just sets the events again,
                    // so the existing loops resume.
                    if (battery_thread == null)
                    {
                        BatLevelInit();
                    }
                    mre_bat.Set();
                    if (lableffect_thread == null)
                    {
                        LabelThreadInit();
                    }
                    mre_lable.Set();
                    IsEnabled = true;
                    break;
                default:
                    break;
            }
        }

        public void BatLevelInit()
        {
            // A background thread, so it does not keep the process running on exit.
            battery_thread = new Thread(new ThreadStart(battery_threadFunction));
            battery_thread.Priority = ThreadPriority.Lowest;
            battery_thread.IsBackground = true;
            battery_thread.Start();
        }
        private void LabelThreadInit()
        {
            lableffect_thread = new Thread(new ThreadStart(lableffect_threadFunction));
            lableffect_thread.Priority = ThreadPriority.Lowest;
            lableffect_thread.IsBackground = true;
            lableffect_thread.Start();
        }
        private void battery_threadFunction()
        {
            while (true)
            {
                //设备运行
                mre_bat.WaitOne();
                // conn_index is read once per pass. A value of -1 means nothing is connected, and
                // no bytes are queued.
                var idx = NavigationViewModel.Instance.conn_index;
                if (idx != -1)
                {
                    // Writes the bytes 0x08 and 0xb1 into columns 0 and 1 of the row at writeAddr
                    // in the connected device's send buffer.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 0xb1;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    // Wraps the write position inside the 512-row ring, so 511 becomes 512 and
                    // then 0.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }

                // Queues one request every 1.5 s for as long as the event stays set.
                Thread.Sleep(1500);
            }
        }

        private void lableffect_threadFunction()
        {
            while (true)
            {
                mre_lable.WaitOne();
                // Each value is written only when it differs, so a change notification fires only
                // on the first pass or after something else has changed the value.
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
                // 0.123 * 1000 gives a 123 ms pause between passes.
                Thread.Sleep((int)(0.123 * 1000));
            }
        }
    }
}
