/*
 * Runs an about page that keeps two lowest-priority background threads, each created on the first
 * OPEN command and then paused or resumed through its own ManualResetEvent. One thread writes a
 * two-byte command into the connected device's send buffer every 1.5 seconds, but only while its
 * event is set and NavigationViewModel has a selected connection. The other keeps the three
 * group-number properties at fixed values and raises change notifications only when a value
 * differs. Loading the view sends OPEN, which sets both events; unloading resets them, so each
 * loop blocks at WaitOne until the next OPEN.
 */
using Helpers;
using System;
using System.Threading;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public class AboutViewModel : ViewModelBase
    {
        private bool m_isNaviEnabled = true;
        private string m_bat_level = "";

        private uint m_group_num = 0;
        private uint m_group_num2 = 0;
        private uint m_group_num3 = 0;
        private uint m_qq_num = 0;

        public AboutViewModel() { }

        /// <summary>
        /// Created on the first read of Instance; the setter lets other code swap in a different
        /// instance.
        /// </summary>
        private static AboutViewModel _instance;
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

        public bool IsNaviEnabled
        {
            get
            {
                return this.m_isNaviEnabled;
            }
            set
            {
                this.m_isNaviEnabled = value;
                this.OnPropertyChanged(Resource.str_IsNaviEnabled);
            }
        }

        public string Bat_Level
        {
            get
            {
                return this.m_bat_level;
            }
            set
            {
                this.m_bat_level = value;
                this.OnPropertyChanged(Resource.str_Bat_Level);
            }
        }

        public uint Group_Num
        {
            get
            {
                return this.m_group_num;
            }
            set
            {
                this.m_group_num = value;
                this.OnPropertyChanged(Resource.str_Group_Num);
            }
        }

        public uint Group_Num2
        {
            get
            {
                return this.m_group_num2;
            }
            set
            {
                this.m_group_num2 = value;
                this.OnPropertyChanged(Resource.str_Group_Num2);
            }
        }

        public uint Group_Num3
        {
            get
            {
                return this.m_group_num3;
            }
            set
            {
                this.m_group_num3 = value;
                this.OnPropertyChanged(Resource.str_Group_Num3);
            }
        }

        public uint QQ_Num
        {
            get
            {
                return this.m_qq_num;
            }
            set
            {
                this.m_qq_num = value;
                this.OnPropertyChanged(Resource.str_QQ_Num);
            }
        }

        /// <summary>
        /// Each field becomes non-null once its Init method has run, and PageCmd_Execute starts a
        /// worker only while its field is still null.
        /// </summary>
        private Thread t_batLevel = null;
        private Thread t_groupNum = null;

        /// <summary>
        /// Both events start unsignaled, so a worker waits at WaitOne until OPEN sets its event;
        /// Reset pauses the loop without ending the thread.
        /// </summary>
        private ManualResetEvent mre_batLevel = new ManualResetEvent(false);
        private ManualResetEvent mre_groupNum = new ManualResetEvent(false);

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(Resource.CommandParameter_Open);
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Resetting pauses each worker at its next WaitOne; a pass that is already under way
            // still finishes, including its sleep.
            this.mre_groupNum.Reset();
            this.mre_batLevel.Reset();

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
            // Parsing ignores case, and a name that is not an AboutPageCmd member throws. Only
            // OPEN has a branch, so any other member does nothing.
            AboutPageCmd pageCmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case AboutPageCmd.OPEN:
                    {
                        
                        if (this.t_batLevel == null)
                        {
                            this.BatLevelInit();
                        }

                        // The event is set after the start check, so it resumes a newly created
                        // thread and one paused by an earlier unload alike.
                        this.mre_batLevel.Set();

                        if (this.t_groupNum == null)
                        {
                            this.GroupNumInit();
                        }

                        this.mre_groupNum.Set();

                        this.IsEnabled = true;
                        break;
                    }
            }
        }

        public void BatLevelInit()
        {
            this.t_batLevel = new Thread(new ThreadStart(BatLevelInit_Proc));
            this.t_batLevel.Priority = ThreadPriority.Lowest;
            // IsBackground lets the process exit while this endless loop is still running.
            this.t_batLevel.IsBackground = true;
            this.t_batLevel.Start();
        }

        private void GroupNumInit()
        {
            this.t_groupNum = new Thread(new ThreadStart(GroupNumInit_Proc));
            this.t_groupNum.Priority = ThreadPriority.Lowest;
            this.t_groupNum.IsBackground = true;
            this.t_groupNum.Start();
        }

        private void BatLevelInit_Proc()
        {
            while (true)
            {
                this.mre_batLevel.WaitOne();
                // conn_index is read once per pass; -1 means no device is selected, and the pass
                // only sleeps.
                int idx = NavigationViewModel.Instance.conn_index;
                if (idx != -1)
                {
                    // Claims the slot at writeAddr and fills its bytes 0 and 1, leaving the other
                    // bytes of the slot untouched. writeAddr then advances with wrap-around modulo
                    // 512, so slot 511 is followed by slot 0. A range exception from fastConnList
                    // or the buffer is swallowed, and the loop carries on.
                    try
                    {
                        var w = NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr;
                        NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[w, 0] = 8;
                        NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[w, 1] = 177;

                        NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                    }
                    catch (IndexOutOfRangeException)
                    {
                    }
                }
                // The sleep runs on every pass, so while the event stays set the command is queued
                // about every 1.5 seconds.
                System.Threading.Thread.Sleep(1500);
            }
        }

        private void GroupNumInit_Proc()
        {
            while (true)
            {
                this.mre_groupNum.WaitOne();

                // Comparing first means PropertyChanged fires only on the first pass or after
                // other code has changed a value; later passes just read.
                if (this.Group_Num != 233721336)
                {
                    this.Group_Num = 233721336;
                }

                if (this.Group_Num2 != 100378802)
                {
                    this.Group_Num2 = 100378802;
                }

                if (this.Group_Num3 != 976205790)
                {
                    this.Group_Num3 = 976205790;
                }
                // Every 123 ms the loop restores any of the three values that were changed
                // elsewhere.
                System.Threading.Thread.Sleep(123);
            }
        }
    }
}
