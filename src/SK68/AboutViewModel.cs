/*
 * Backs an about page. Opening it starts two low-priority background loops, each gated by its own
 * reset event. One loop queues a two-byte request into the connected device's send ring every 1.5
 * seconds. The other holds three group-number properties at fixed values. Unloading resets both
 * events so the loops pause, and COPY_ID puts the navigation view model's G24ID on the clipboard.
 */
using RenraDex.Helpers;
using System;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.SK68
{
    public class AboutViewModel : ViewModelBase
    {
        public AboutViewModel() { }
        private static AboutViewModel instance;
        /// <summary>
        /// Lazily creates the shared instance on first read; the setter can replace it.
        /// </summary>
        public static AboutViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new AboutViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        private uint groupNum;
        private uint groupNum2;
        private uint groupNum3;
        private uint qqNum;

        public bool IsNaviEnabled { get { return isNaviEnabled; } set { isNaviEnabled = value; OnPropertyChanged("IsNaviEnabled"); } }
        bool isNaviEnabled = true;

        public string Bat_Level { get { return bat_level; } set { bat_level = value; OnPropertyChanged("Bat_Level"); } }
        string bat_level = "";

        public uint Group_Num { get { return groupNum; } set { groupNum = value; OnPropertyChanged("Group_Num"); } }
        public uint Group_Num2 { get { return groupNum2; } set { groupNum2 = value; OnPropertyChanged("Group_Num2"); } }
        public uint Group_Num3 { get { return groupNum3; } set { groupNum3 = value; OnPropertyChanged("Group_Num3"); } }
        public uint QQ_Num { get { return qqNum; } set { qqNum = value; OnPropertyChanged("QQ_Num"); } }

        /// <summary>
        /// Both events start unsignaled, so each loop blocks until OPEN sets its event; aboutOpen
        /// gates thread_BatLevel and aboutOpen2 gates thread_2_4g.
        /// </summary>
        ManualResetEvent aboutOpen = new ManualResetEvent(false);
        ManualResetEvent aboutOpen2 = new ManualResetEvent(false);

        /// <summary>
        /// Null until the first OPEN creates the thread, which is then reused on later opens.
        /// </summary>
        Thread T_aboutOpen_batlevel;
        Thread T_aboutOpen_batlevel2;
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Resetting pauses each loop at its next WaitOne, but an iteration already past the
            // wait still finishes.
            aboutOpen2.Reset();
            aboutOpen.Reset();
            if (CurPage != null) CurPage = null;

            base.UnloadedCmd_Execute(parameter);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {

            // The parse ignores case; a string that names no AboutPageCmd member makes Enum.Parse
            // throw.
            AboutPageCmd cmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);
            switch (cmd)
            {
                default:
                    break;
                case AboutPageCmd.OPEN:
                    // Each thread is created only once, so a repeated OPEN just signals the
                    // existing loop again.
                    if (T_aboutOpen_batlevel == null)
                        BatLevelInit();
                    aboutOpen.Set();
                    if (T_aboutOpen_batlevel2 == null)
                        T_aboutOpen_batlevel2Init();
                    aboutOpen2.Set();
                    IsEnabled = true;
                    break;
                case AboutPageCmd.COPY_ID:
                    Clipboard.SetDataObject(NavigationViewModel.Instance.G24ID);

                    break;
            }

        }

        public void BatLevelInit()
        {
            T_aboutOpen_batlevel = new Thread(thread_BatLevel);
            T_aboutOpen_batlevel.Priority = ThreadPriority.Lowest;
            // As background threads, these loops do not keep the process alive at exit.
            T_aboutOpen_batlevel.IsBackground = true;
            T_aboutOpen_batlevel.Start();
        }

        private void T_aboutOpen_batlevel2Init()
        {
            T_aboutOpen_batlevel2 = new Thread(thread_2_4g);
            T_aboutOpen_batlevel2.Priority = ThreadPriority.Lowest;
            T_aboutOpen_batlevel2.IsBackground = true;
            T_aboutOpen_batlevel2.Start();
        }

        void thread_BatLevel()
        {
            while (true)
            {

                aboutOpen.WaitOne();
                // An index of -1 means no device is connected, so that pass sends nothing.
                var idx = NavigationViewModel.Instance.conn_index;
                if (idx != -1)
                {
                    // Fills columns 0 and 1 of the row at writeAddr with the two request bytes.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 0xB1;
                    // Wraps the write index at 512, so 511 goes to 512 and then to 0, using the
                    // buffer as a ring of 512 rows.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                Thread.Sleep(1500);
            }

        }
        void thread_2_4g()
        {
            while (true)
            {
                aboutOpen2.WaitOne();
                // Assigning only on a mismatch means PropertyChanged fires only when a value
                // actually changes.
                if (Group_Num != 233721336)
                { Group_Num = 233721336; }
                if (Group_Num2 != 100378802)
                { Group_Num2 = 100378802; }
                if (Group_Num3 != 976205790)
                { Group_Num3 = 976205790; }
                // Rechecks the values every 123 ms while the page is open.
                Thread.Sleep(123);

            }

        }

    }
}
