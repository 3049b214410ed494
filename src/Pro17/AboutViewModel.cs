/*
 * Runs an about page whose view model is a lazily created shared instance. Loading the page issues
 * the OPEN command, which starts two background loops the first time and opens their gates. One
 * loop queues a two-byte request to the connected device every 1.5 seconds. The other keeps the
 * three group numbers at fixed values every 123 ms. Unloading closes both gates, which pauses the
 * loops without ending their threads.
 */
using RenraDex.Helpers;
using System;
using System.Threading;

namespace RenraDex.Keyboard.Pro17
{
    public class AboutViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared instance: the Instance getter creates one only while this is null, and the setter
        /// can replace it.
        /// </summary>
        private static AboutViewModel instance;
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
            set { instance = value; }
        }

        private uint _group_num;
        private uint _group_num2;
        private uint _group_num3;
        private uint _qq_num;

        private bool _IsNaviEnabled = true;



        private string _Bat_Level = "";

        /// <summary>
        /// Gate for the device polling loop. Set lets the loop run and Reset makes it block at
        /// WaitOne; it starts unsignalled, so the loop waits until OPEN.
        /// </summary>
        private ManualResetEvent Event_get_bat_level_stop = new ManualResetEvent(false);
        private ManualResetEvent Event_flash_about_stop = new ManualResetEvent(false);

        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            set { _IsNaviEnabled = value; NotifyPropertyChanged("IsNaviEnabled"); }
        }         
        public string Bat_Level
        {
            get { return _Bat_Level; }
            set { _Bat_Level = value; NotifyPropertyChanged("Bat_Level"); }
        }
        public uint Group_Num
        {
            get { return _group_num; }
            set { _group_num = value; NotifyPropertyChanged("Group_Num"); }
        }
        public uint Group_Num2
        {
            get { return _group_num2; }
            set { _group_num2 = value; NotifyPropertyChanged("Group_Num2"); }
        }
        public uint Group_Num3
        {
            get { return _group_num3; }
            set { _group_num3 = value; NotifyPropertyChanged("Group_Num3"); }
        }
        public uint QQ_Num
        {
            get { return _qq_num; }
            set { _qq_num = value; NotifyPropertyChanged("QQ_Num"); }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading goes through the same path as an explicit OPEN command, so it starts or
            // resumes both loops.
            PageCmd.Execute("OPEN");         
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Resetting the gates pauses each loop at its next WaitOne. An iteration already past
            // the wait still finishes, and the threads stay alive for a later OPEN.
            Event_get_bat_level_stop.Reset();
            Event_flash_about_stop.Reset();
            if (CurPage != null)
                CurPage = null;

            base.UnloadedCmd_Execute(parameter);
        }

        public override bool PageCmd_CanExecute(object parameter) { return true; }
        /// <summary>
        /// Enum.Parse ignores case, so "open" also matches. A string that names no member throws
        /// ArgumentException, a non-string parameter fails the cast, and any other parsed value
        /// does nothing.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            //strings to enums
            AboutPageCmd commandValue = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);

            switch (commandValue)
            {
                case AboutPageCmd.OPEN:
                    // Each thread is created once. On a later OPEN the field is already set, so
                    // only the gate is signalled again.
                    if (work_thread_bat_level == null)
                    {
                        BatLevelInit();
                    }
                    Event_get_bat_level_stop.Set();
                    if (work_thread_flash_about == null)
                    {
                        FlashAboutInit();
                    }
                    Event_flash_about_stop.Set();
                    IsEnabled = true;
                    break;

            }
        }
        private Thread work_thread_bat_level = null;
        private Thread work_thread_flash_about = null;

        public void BatLevelInit()
        {
            work_thread_bat_level = new Thread(Work_thread_bat_level);
            work_thread_bat_level.Priority = ThreadPriority.Lowest;
            work_thread_bat_level.IsBackground = true;
            work_thread_bat_level.Start();
        }
        private void FlashAboutInit()
        {
            work_thread_flash_about = new Thread(Work_thread_flash_about);
            work_thread_flash_about.Priority = ThreadPriority.Lowest;
            work_thread_flash_about.IsBackground = true;
            work_thread_flash_about.Start();
        }
        private void Work_thread_bat_level()
        {

            while (true)
            {
                Event_get_bat_level_stop.WaitOne();
              
                // A conn_index of -1 means no device is selected, so this tick only sleeps.
                var idx = NavigationViewModel.Instance.conn_index;
                if (idx != -1)
                {
                    // Writes a two-byte entry into the current slot of the 512-slot send ring and
                    // advances the write position with wraparound. For example, writeAddr 511
                    // becomes 512 and then 0.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 8;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 0xB1;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                Thread.Sleep(1500);
            }
        }
        private void Work_thread_flash_about()
        {
            while (true)
            {
                Event_flash_about_stop.WaitOne();

                // Comparing first means the setter and its change notification run only when the
                // value differs, not on every tick.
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
