/*
 * Singleton view model for an about page that shows a device level and three group numbers and can
 * copy an ID to the clipboard. Loading the page runs the OPEN command, which starts two
 * lowest-priority background threads the first time and signals their events so both loops run.
 * One loop queues a two-byte request into the active connection's send buffer every 1.5 seconds;
 * the other keeps the three group properties set, checking every 123 ms. Unloading resets both
 * events, so each loop blocks at its next wait until the page opens again.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenraDex.Helpers;
using System.Windows.Threading;
using System.Windows.Interop;
namespace RenraDex.Keyboard.SK98
{
    public class AboutViewModel : ViewModelBase
    {

        /// <summary>
        /// Shared instance, created on first read of Instance or replaced through its setter.
        /// </summary>
        private static AboutViewModel _instance;
        private uint _group_num;
        private uint _group_num2;
        private uint _group_num3;
        private uint _id_num;
        /// <summary>
        /// Stay null until first started; PageCmd_Execute checks them so each loop thread is
        /// created only once.
        /// </summary>
        private Thread UI_load;
        private Thread Check_Update;

        bool isNaviEnabled = true;

        private String bat_level = "";
        /// <summary>
        /// Both start unsignaled: Set lets a loop keep cycling, Reset pauses it at its WaitOne.
        /// </summary>
        private ManualResetEvent UI_Update_Event = new ManualResetEvent(false);
        private ManualResetEvent unload_about_event = new ManualResetEvent(false);

        public AboutViewModel()
        {

        }

        public // singleton
        static AboutViewModel Instance
        {
            get
            {

                if (_instance == null)
                {
                    _instance = new AboutViewModel();
                }

                return _instance;
            }

            set
            {
                _instance = value;
            }
        }

        public bool IsNaviEnabled
        {
            get { return isNaviEnabled; }
            set
            {
                isNaviEnabled = value;
                NotifyPropertyChanged("IsNaviEnabled");
            }
        }

        public string Bat_Level
        {
            get { return bat_level; }
            set
            {
                bat_level = value;
                NotifyPropertyChanged("Bat_Level");
            }
        }

        public uint Group_Num
        {
            get { return _group_num; }
            set
            {
                _group_num = value;
                NotifyPropertyChanged("Group_Num");
            }
        }

        public uint Group_Num2
        {
            get { return _group_num2; }
            set
            {
                _group_num2 = value;
                NotifyPropertyChanged("Group_Num2");
            }
        }

        public uint Group_Num3
        {
            get { return _group_num3; }
            set
            {
                _group_num3 = value;
                NotifyPropertyChanged("Group_Num3");
            }
        }



        public uint QQ_Num
        {
            get { return _id_num; }
            set
            {
                _id_num = value;
                NotifyPropertyChanged("QQ_Num");
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Routes the Loaded event through the same path as an explicit OPEN command.
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Resetting pauses both worker loops, and the threads stay alive, so a later OPEN only
            // has to set the events again.
            unload_about_event.Reset();
            UI_Update_Event.Reset();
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
            // Parsing ignores case, so "open" and "OPEN" both match; a string naming no
            // AboutPageCmd member makes Enum.Parse throw.
            AboutPageCmd cmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);
            switch (cmd)
            {

                case AboutPageCmd.OPEN:
                    // Threads start before their events are set, but both wait on the events, so
                    // they do no work until signaled.
                    if (UI_load == null)
                        BatLevelInit();
                    UI_Update_Event.Set();
                    if (Check_Update == null)
                        checkApp_Upd_Init();
                    unload_about_event.Set();
                    IsEnabled = true;
                    break;

                case AboutPageCmd.COPY_ID:
                    // Copies the ID held by the navigation singleton.
                    Clipboard.SetDataObject(NavigationViewModel.Instance.G24ID);
                    break;
            }
        }

        public void BatLevelInit()
        {
            UI_load = new Thread(BatLevel_UI_load);
            UI_load.Priority = ThreadPriority.Lowest;
            UI_load.IsBackground = true;
            UI_load.Start();
        }

        private void checkApp_Upd_Init()
        {
            Check_Update = new Thread(checkApp_update);
            Check_Update.Priority = ThreadPriority.Lowest;
            Check_Update.IsBackground = true;
            Check_Update.Start();
        }
        /// <summary>
        /// Runs forever on a background thread, so it never keeps the process alive.
        /// </summary>
        private void BatLevel_UI_load()
        {
            while (true)
            {
                UI_Update_Event.WaitOne();

                var idx = NavigationViewModel.Instance.conn_index;
                // A conn_index of -1 means no active connection; the loop then only sleeps.
                if (idx != -1)
                {
                    // Fills both bytes of the current write slot before advancing writeAddr.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data
                            [NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 8;

                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data
                            [NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 177;

                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;

                    // Wraps writeAddr within the 512-slot buffer: slot 511 advances to 512, which
                    // becomes 0.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                // One request roughly every 1.5 seconds while the page is open.
                Thread.Sleep(1500);
            }
        }


        private void checkApp_update()
        {
            while (true)
            {
                unload_about_event.WaitOne();

                uint num_group_tmp = 233721336;
                uint num_qq_tmp = 100378802;
                uint num_qq_tmp3 = 976205790;

                // Assigning only on a difference means PropertyChanged fires on the first pass and
                // then only if a value changed elsewhere.
                if (Group_Num != num_group_tmp)
                    Group_Num = num_group_tmp;
                if (Group_Num2 != num_qq_tmp)
                    Group_Num2 = num_qq_tmp;
                if (Group_Num3 != num_qq_tmp3)
                    Group_Num3 = num_qq_tmp3;
                Thread.Sleep(123);
            }
        }
    }
}
