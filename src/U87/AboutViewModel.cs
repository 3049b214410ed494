/*
 * Backs the About page. While the page is open it keeps queuing a 0x08, 0xb1 request every 1.5 s.
 * A page-refresh step queues the current G24 channel, and the three group numbers are held at
 * fixed values. All packets go into the 512-row send ring of the connection picked by
 * NavigationViewModel.Instance.conn_index. The two writers that fill a row and advance writeAddr
 * serialize on sendBufLock. OPEN creates each worker thread on first use and signals its event;
 * unloading resets the events so the loops park at WaitOne instead of ending.
 */
using RenraDex.Helpers;
using System;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Xml.Linq;
using System.Windows.Resources;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Controls;
using System.Net.Sockets;

namespace RenraDex.Keyboard.U87
{
    public class AboutViewModel : ViewModelBase
    {
        #region Variables

        /// <summary>
        /// Backing store for the shared instance; Instance creates it on first read, and the setter
        /// can replace it.
        /// </summary>
        private static AboutViewModel instance = null;
        private uint group_Num = 0;
        private uint group_Num2 = 0;
        private uint group_Num3 = 0;
        private uint qq_Num = 0;

        private bool isNaviEnabled = true;
        /// <summary>
        /// Text behind Bat_Level; starts empty and changes only through the Bat_Level setter, which
        /// raises the change notification.
        /// </summary>
        private String Bat_Levelq = "";
        /* 子线程 */
        private Thread Bat_LevelThdq = null;
        /// <summary>
        /// Thread running GroupThreadProcq; stays null until the first OPEN, so the thread is
        /// created once.
        /// </summary>
        private Thread groupThddq = null;

        /* 工作线程 */
        private ManualResetEvent batMre = new ManualResetEvent(false);                        //取电量
        /// <summary>
        /// Static, so every AboutViewModel shares it. PageThread_Proc and Bat_LevelThdProcq hold it
        /// while they fill a row and advance writeAddr, so these two writers don't land in the same
        /// row.
        /// </summary>
        private static readonly object sendBufLock = new object();
        /// <summary>
        /// Gate for GroupThreadProcq; created unsignaled, so the loop waits until OPEN sets it, and
        /// unloading resets it.
        /// </summary>
        private ManualResetEvent mrei = new ManualResetEvent(false);                        //取Qq
        #endregion

        #region Constructors
        public AboutViewModel()
            : base()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Lazily created shared instance; the first read builds it with the parameterless
        /// constructor.
        /// </summary>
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
            get { return isNaviEnabled; }
            set
            {
                isNaviEnabled = value;
                AnnounceAbout("IsNaviEnabled");
            }
        }
        /// <summary>
        /// Reads the g24 address live and formats it as uppercase hex with no leading zeros, e.g.
        /// 0x1A2B gives "1A2B". COPY_ID puts this string on the clipboard.
        /// </summary>
        public String G24ID
        {

            get { return NavigationViewModel.Instance.g24.addr.ToString(@"X"); }

        }
        /// <summary>
        /// Reads and writes the channel stored on NavigationViewModel.Instance.g24. newTaskID is
        /// bumped only when the value actually changes, so assigning the same channel again leaves
        /// it untouched; no change notification is raised here.
        /// </summary>
        public byte G24_Channel
        {

            get { return NavigationViewModel.Instance.g24.channel; }
            set
            {
                if (NavigationViewModel.Instance.g24.channel != value)
                {
                    NavigationViewModel.Instance.g24.channel = value;

                    newTaskID += 1;
                }
            }
        }
        public String Bat_Level
        {
            get { return Bat_Levelq; }
            set
            {
                Bat_Levelq = value;
                AnnounceAbout("Bat_Level");
            }
        }
        public uint Group_Num
        {
            get
            {
                return group_Num;
            }
            set
            {
                group_Num = value;
                AnnounceAbout("Group_Num");
            }
        }
        public uint Group_Num2
        {
            get
            {
                return group_Num2;
            }
            set
            {
                group_Num2 = value;
                AnnounceAbout("Group_Num2");
            }
        }
        public uint Group_Num3
        {
            get
            {
                return group_Num3;
            }
            set
            {
                group_Num3 = value;
                AnnounceAbout("Group_Num3");
            }
        }
        public uint QQ_Num
        {
            get
            {
                return qq_Num;
            }
            set
            {
                qq_Num = value;
                AnnounceAbout("QQ_Num");
            }
        }
        #endregion

        #region Method

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Resetting both events makes the battery and group loops block at their next WaitOne; the
        /// threads stay alive and resume when OPEN sets the events again.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            mrei.Reset();
            batMre.Reset();
            if (CurPage != null)
            {
                CurPage = null;
            }
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            AboutPageCmd cmd;
            try
            {
                // Matching ignores case, so "open" and "OPEN" both select OPEN.
                cmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);
            }
            catch (InvalidOperationException)
            {
                return;
            }

            switch (cmd)
            {
                case AboutPageCmd.OPEN:
                    // Each worker is created only on the first OPEN; later opens just signal the
                    // existing thread again.
                    if (Bat_LevelThdq == null)
                    {
                        this.BatLevelInit();
                    }
                    batMre.Set();
                    if (tPage == null)
                    {
                        // The page thread and its gate mre come from the base class; 30 is passed
                        // through as given.
                        this.PageThreadInit(30);
                    }
                    mre.Set();

                    if (groupThddq == null)
                    {
                        this.GroupThreadInit();
                    }
                    mrei.Set();
                    this.IsEnabled = true;
                    break;

                case AboutPageCmd.COPY_ID:
                    // Puts the hex text from G24ID on the clipboard.
                    System.Windows.Clipboard.SetDataObject(G24ID);
                    break;
                case AboutPageCmd.LAG_TEST:
                    NavigationViewModel.Instance.LAG_TEST_CMD();
                    break;
            }
        }

        /* ADC数据初始化 */
        public void BatLevelInit()
        {
            // Lowest priority and background, so this endless loop does not keep the process
            // running once the foreground threads end.
            Bat_LevelThdq = new Thread(Bat_LevelThdProcq);
            Bat_LevelThdq.Priority = ThreadPriority.Lowest;
            Bat_LevelThdq.IsBackground = true;
            Bat_LevelThdq.Start();
        }

        private void GroupThreadInit()
        {
            groupThddq = new Thread(GroupThreadProcq);
            groupThddq.Priority = ThreadPriority.Lowest;
            groupThddq.IsBackground = true;
            groupThddq.Start();
        }

        /* 统一页面刷新线程处理 */
        public override void PageThread_Proc()
        {
            // Queues one row 0x08, 0x0f, channel into the active connection's send ring; nothing
            // is queued while conn_index is -1.
            lock (sendBufLock)
            {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0f;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = this.G24_Channel;
                // writeAddr moves one row on and wraps at 512, e.g. 511 becomes 0, so the ring
                // reuses its first rows once it is full.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
            }
        }

        /* ADC数据处理线程*/
        private void Bat_LevelThdProcq()
        {
            while (true)
            {
                // Blocks whenever batMre is reset, so no requests are queued while the page is
                // unloaded.
                batMre.WaitOne();
                lock (sendBufLock)
                {
                // conn_index is read once into idx, so both byte writes and the address update hit
                // the same connection even if the index changes meanwhile.
                var idx = NavigationViewModel.Instance.conn_index;
                if (idx != -1)
                {
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 0xb1;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr += 1;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                }
                // The sleep is outside the lock, so the page thread can queue its row during the
                // 1.5 s pause.
                Thread.Sleep(1500);
            }
        }

        private void GroupThreadProcq()
        {
            while (true)
            {
                mrei.WaitOne();
                // Each value is assigned only when it differs. AnnounceAbout therefore fires on
                // the first pass, and the 123 ms loop stays silent afterwards unless other code
                // changes these properties.
                if (this.Group_Num != 233721336)
                { this.Group_Num = 233721336; }
                if (this.Group_Num2 != 100378802)
                { this.Group_Num2 = 100378802; }
                if (this.Group_Num3 != 976205790)
                { this.Group_Num3 = 976205790; }
                Thread.Sleep(123);
            }
        }
        #endregion
    }
}
