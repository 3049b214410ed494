/*
 * View model for an about page that, once opened, runs two lowest-priority background loops, each
 * gated by its own manual reset event. One loop queues a two-byte entry into the send ring buffer
 * of the device picked by NavigationViewModel's conn_index. The other keeps the three group-number
 * properties at fixed values, raising change notifications. Loading the page opens it through
 * PageCmd, and unloading resets both events so the loops pause until the next open.
 */
using System;
using Helpers;
using System.Windows.Input;

using System.Windows.Controls;

using System.Windows;




using System.Threading;
using System.Xml.Serialization;

namespace RenraDex.Keyboard.SK61
{
    public class AboutViewModel : ViewModelBase
    {
        public AboutViewModel()
        {
            
        }

        /// <summary>
        /// Created lazily on first read; the setter can replace it, and after setting null the next
        /// read builds a fresh instance.
        /// </summary>
        private static AboutViewModel _Instance;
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

        private uint _Group_Num = 0;
        private uint _Group_Num2 = 0;
        private uint _Group_Num3 = 0;
        private uint _QQ_Num = 0;
        /// <summary>
        /// Both thread fields stay null until the first OPEN; once set, they stop a second thread
        /// from being started.
        /// </summary>
        private System.Threading.Thread mythread1 = null ;
        private System.Threading.Thread mythread2;
        private bool _IsNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get
            {
                return _IsNaviEnabled;
            }
            set
            {
                _IsNaviEnabled = value;
                Changed("IsNaviEnabled");
            }
        }
        string _Bat_Level = "";
        public string Bat_Level
        {
            get
            {
                return _Bat_Level;
            }
            set
            {
                _Bat_Level = value;
                Changed("Bat_Level");
            }
        }
        public uint Group_Num
        {
            get
            {
                return _Group_Num;
            }
            set
            {
                _Group_Num = value;
                Changed("Group_Num");
            }
        }
        public uint Group_Num2
        {
            get
            {
                return _Group_Num2;
            }
            set
            {
                _Group_Num2 = value;
                Changed("Group_Num2");
            }
        }
        public uint Group_Num3
        {
            get
            {
                return _Group_Num3;
            }
            set
            {
                _Group_Num3 = value;
                Changed("Group_Num3");
            }
        }
        public uint QQ_Num
        {
            get
            {
                return _QQ_Num;
            }
            set
            {
                _QQ_Num = value;
                Changed("QQ_Num");
            }
        }
 
        /// <summary>
        /// Routes through PageCmd with "OPEN", so loading runs the same start logic as an explicit
        /// command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Resetting does not end the threads: each finishes its current pass and sleep, then
        /// blocks in WaitOne until the next OPEN sets its event again.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            th_2_reset_event.Reset();
            th_1_reset_event.Reset();
            if (CurPage != null)
                CurPage = null;
            base.UnloadedCmd_Execute(parameter);
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        private ManualResetEvent th_1_reset_event = new ManualResetEvent(false);//电量查询
        private ManualResetEvent th_2_reset_event = new ManualResetEvent(false);
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" also matches; a non-string parameter or an unknown
            // name throws before the switch, and any value other than OPEN does nothing.
            AboutPageCmd temp_cmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string )parameter, true);
            switch (temp_cmd)
            {
                case AboutPageCmd.OPEN:
                    // Threads are created once per instance; later opens only set the events that
                    // release them.
                    if (mythread1 == null)
                        BatLevelInit();
                    th_1_reset_event.Set();
                    if(mythread2 == null)
                        Th_Init();
                    th_2_reset_event.Set();
                    IsEnabled = true;
                    break;
            }
        }

        public void BatLevelInit()
        {
            // Background status keeps the thread from holding the process open on exit.
            mythread1 = new System.Threading.Thread(mythread1_Fun);
            mythread1.Priority = System.Threading.ThreadPriority.Lowest;
            mythread1.IsBackground = true;
            mythread1.Start();
        }
        private void Th_Init()
        {
            mythread2 = new System.Threading.Thread(mythread2_Fun);
            mythread2.Priority = System.Threading.ThreadPriority.Lowest;
            mythread2.IsBackground = true;
            mythread2.Start();
        }
 
        private void mythread1_Fun()
        {
            while (true)
            {
                th_1_reset_event.WaitOne();
                var idx = NavigationViewModel.Instance.conn_index;
                // Skipped while conn_index is -1, but the loop still sleeps and retries.
                if (idx != -1)
                {
                    // Fills both bytes of the row at writeAddr, then advances writeAddr and wraps
                    // it at 512, so 511 becomes 0.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr,0]= 8;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr,1]= 177;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                // While the event stays set, this queues one entry every 1500 ms.
                Thread.Sleep(1500);
            }
        }

        private void mythread2_Fun()
        {
            while (true)
            {
                th_2_reset_event.WaitOne();
                // Assigning only when the value differs means Changed fires once after a change,
                // not on every 123 ms pass.
                if (Group_Num != 233721336)
                    Group_Num = 233721336;
                if (Group_Num2 != 100378802)
                    Group_Num2 = 100378802;
                if (Group_Num3 != 976205790)
                    Group_Num3 = 976205790;
                // Any outside change to these three properties is overwritten within about 123 ms
                // while the event is set.
                Thread.Sleep(123);
            }
        }
    }

}
