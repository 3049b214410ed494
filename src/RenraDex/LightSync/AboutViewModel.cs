/*
 * Drives an about page through a lazily created shared instance. Loading the page sends OPEN
 * through PageCmd. OPEN starts one low-priority background thread and opens a ManualResetEvent
 * gate; unloading closes the gate and clears CurPage. While the gate is open, the thread writes
 * fixed values into Group_Num, Group_Num2 and Group_Num3 about every 123 ms. Those properties
 * raise change notifications through their setters.
 */
using Helpers;
using System;
using System.Threading;

namespace RenraDex.LightSync
{
    public class AboutViewModel : ViewModelBase
    {
        #region Members
        /// <summary>
        /// Created on the first read of Instance and replaceable through its setter.
        /// </summary>
        private static AboutViewModel _instance;

        /// <summary>
        /// Backing fields for Group_Num, Group_Num2, Group_Num3 and QQ_Num, in that order.
        /// </summary>
        private uint power_on_time;
        private uint power_on_time_2;
        private uint power_on_time_3;
        private uint power_on_time_4;

        /// <summary>
        /// Created on the first OPEN and never stopped; later OPENs only reopen the gate.
        /// </summary>
        private Thread _threadPeriodic;
        #endregion



        #region Constructor
        public AboutViewModel()
        {

        }
        #endregion




        #region Properties
        /// <summary>
        /// Gets or sets the current instance of the AboutViewModel (static).
        /// </summary>
        public static AboutViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new AboutViewModel();

                return _instance;
            }
            set { _instance = value; }
        }

        private bool _IsNaviEnabled = true;

        /// <summary>
        /// Defaults to true, and the setter notifies even when the value is unchanged.
        /// </summary>
        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            set
            {
                _IsNaviEnabled = value;
                RaisePropertyChanged(() => IsNaviEnabled);
            }
        }


        private string battery_level = "";

        /// <summary>
        /// Starts as an empty string and notifies on every set, equal or not.
        /// </summary>
        public string Bat_Level
        {
            get   
            {
                return battery_level;
            }
            set {
                battery_level = value;
                RaisePropertyChanged(() => Bat_Level);
            }
        }
        public uint Group_Num
        {
            get
            {
                return power_on_time;
            }
            set
            {
                power_on_time = value;
                RaisePropertyChanged(() => Group_Num);
            }
        }
        
        public uint Group_Num2
        {
            get
            {
                return power_on_time_2;
            }
            set
            {
                power_on_time_2 = value;
                RaisePropertyChanged(() => Group_Num2);
            }
        }

        public uint Group_Num3
        {
            get
            {
                return power_on_time_3;
            }
            set
            {
                power_on_time_3 = value;
                RaisePropertyChanged(() => Group_Num3);
            }
        }
        public uint QQ_Num
        {
            get
            {
                return power_on_time_4;
            }
            set
            {
                power_on_time_4 = value;
                RaisePropertyChanged(() => QQ_Num);
            }
        }
        #endregion
        /// <summary>
        /// Gate for ThreadProc, starting unsignaled: Set on OPEN lets the loop run, and Reset on
        /// unload blocks it at its next WaitOne.
        /// </summary>
        private ManualResetEvent mre_close = new ManualResetEvent(false);
        #region Methods
        /// <summary>
        /// Page load is routed through PageCmd with the OPEN name, so the start logic lives in
        /// PageCmd_Execute.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(AboutPageCmd.OPEN.ToString());

        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Closing the gate first pauses the periodic loop; a pass already past WaitOne still
            // finishes its writes.
            mre_close.Reset();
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
            // Matching ignores case, so "open" also works. A name outside AboutPageCmd throws
            // ArgumentException, and a non-string parameter throws InvalidCastException.
            AboutPageCmd fromDevice = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (String)parameter, true);
            switch (fromDevice)
            {
                case AboutPageCmd.OPEN:
                    // The null check keeps a second OPEN from starting another thread.
                    if (_threadPeriodic == null)
                    {
                        CreatePeriodicThread();
                    }
                    mre_close.Set();
                    IsEnabled = true;
                    break;
                default:
                    break;
            }
        }


        private void CreatePeriodicThread()
        {
            _threadPeriodic = new Thread(ThreadProc);
            _threadPeriodic.Priority = ThreadPriority.Lowest;
            // A background thread does not keep the process alive when the foreground threads end.
            _threadPeriodic.IsBackground = true;
            _threadPeriodic.Start();
        }

        private void ThreadProc()
        {
            while (true)
            {
                mre_close.WaitOne();

                // Each value is written only when it differs, so PropertyChanged fires once per
                // change instead of on every pass.
                if (Group_Num != 233721336u)
                {
                    Group_Num = 233721336u;
                    
                }
                if (Group_Num2 != 100378802u)
                {
                    Group_Num2 = 100378802u;
                }
                if (Group_Num3 != 976205790u)
                {
                    Group_Num3 = 976205790u;
                }
                Thread.Sleep(123);
            }
        }



        #endregion
    }
}
