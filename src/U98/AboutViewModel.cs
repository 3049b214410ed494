/*
 * Runs the About page: it shows G24ID, G24_Channel, a battery text and four numbers, and queues
 * requests to the connected device. Opening the page creates the battery loop, the page thread and
 * the group loop once each, then sets ae_blue, mre and ae_green so they run. Unloading resets
 * ae_blue and ae_green, so both loops block at their next WaitOne until the page opens again. The
 * battery loop and PageThread_Proc both append rows to the device's 512-row send ring under
 * sendBufLock, and each row starts with 8 followed by a MASTER_CMD code.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media.Effects;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.U98
{
    public class AboutViewModel : ViewModelBase
    {
        #region Constructor

        /// <summary>
        /// Backing field for Instance; it stays null until the first get creates an instance.
        /// </summary>
        private static AboutViewModel instance;
        /// <summary>
        /// Backing fields start at zero; QQGroup_ThreadProc fills the first three, and each setter
        /// raises SetProperty with its own property name.
        /// </summary>
        private UInt32 group_num;
        private UInt32 group_num2;
        private UInt32 group_num3;
        private UInt32 qq_num;

        public AboutViewModel()
        {
        }

        #endregion
        #region Singleton

        public static AboutViewModel Instance
        {
            // Created lazily on the first get. The setter can swap in another instance, and later
            // gets return that one.
            get { return instance ?? (instance = new AboutViewModel()); }
            set { instance = value; }
        }

        #endregion
        #region Properties        


        private bool isNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get
            {
                return isNaviEnabled;
            }
            set
            {
                // The name passed here matches the property name, so bindings to
                // IsNaviEnabled are told of the change.
                isNaviEnabled = value; SetProperty("IsNaviEnabled");
            }
        }
        public string G24ID
        {
            get
            {
                // Read from the shared g24 object on each get, so no change notification comes
                // from here. Format X2 gives uppercase hex padded to at least two digits: 10
                // becomes 0A, and 0x1A3 stays 1A3.
                return NavigationViewModel.Instance.g24.addr.ToString("X2");
            }
        }
        public byte G24_Channel
        {
            get
            {
                return NavigationViewModel.Instance.g24.channel;
            }
            set
            {
                // Only a real change bumps newTaskID, so assigning the current channel again does
                // nothing. The value lives in NavigationViewModel's g24 object and no SetProperty
                // is raised.
                if (NavigationViewModel.Instance.g24.channel != value)
                {
                    NavigationViewModel.Instance.g24.channel = value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Starts empty, so the battery text is blank until Bat_Level is assigned.
        /// </summary>
        string Bat_Data = "";
        public string Bat_Level
        {
            get
            {
                return Bat_Data;
            }
            set
            {
                Bat_Data = value;
                SetProperty("Bat_Level");
            }
        }

        public UInt32 Group_Num
        {
            get
            {
                return group_num;
            }
            set
            {
                group_num = value; SetProperty("Group_Num");
            }

        }
        public UInt32 Group_Num2
        {
            get
            {
                return group_num2;
            }
            set
            {
                group_num2 = value; SetProperty("Group_Num2");
            }

        }
        public UInt32 Group_Num3
        {
            get
            {
                return group_num3;
            }
            set
            {
                group_num3 = value; SetProperty("Group_Num3");
            }

        }
        public UInt32 QQ_Num
        {
            get
            {
                return qq_num;
            }
            set
            {
                qq_num = value; SetProperty("QQ_Num");
            }
        }

        #endregion
        #region Commands

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading goes through the same path as an explicit Open page command.
            PageCmd.Execute("Open");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Resetting both events parks the battery and group loops at their next WaitOne. The
            // threads stay alive and continue once OPEN sets the events again.
            ae_green.Reset();
            ae_blue.Reset();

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
            // Parsing ignores case, so the "Open" sent by LoadedCmd_Execute matches OPEN. A name
            // outside AboutPageCmd makes Enum.Parse throw, and a non-string parameter fails the
            // cast.
            AboutPageCmd cmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case AboutPageCmd.OPEN:
                    // Each thread is built only while its field is null, so later opens reuse the
                    // running loops and just signal them again.
                    if (t_Battery == null)
                    {
                        BatLevelInit();
                    }
                    ae_blue.Set();

                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    if (t_Qqgroup == null)
                    {
                        QQGroupInit();
                    }
                    ae_green.Set();

                    IsEnabled = true;
                    break;
                case AboutPageCmd.COPY_ID:
                    // Copies the same hex text that G24ID shows.
                    Clipboard.SetDataObject(G24ID);
                    break;
                case AboutPageCmd.LAG_TEST:
                    NavigationViewModel.Instance.LAG_TEST_CMD();
                    break;
                default:
                    break;
            }
        }

        #endregion
        #region Methods

        Thread t_Battery = null;
        public void BatLevelInit()
        {
            // Background threads do not keep the process alive on exit, and the lowest priority
            // keeps these polling loops behind the UI thread.
            t_Battery = new Thread(Battery_ThreadProc);
            t_Battery.Priority = ThreadPriority.Lowest;
            t_Battery.IsBackground = true;
            t_Battery.Start();
        }
        Thread t_Qqgroup = null;
        private void QQGroupInit()
        {
            t_Qqgroup = new Thread(QQGroup_ThreadProc);
            t_Qqgroup.Priority = ThreadPriority.Lowest;
            t_Qqgroup.IsBackground = true;
            t_Qqgroup.Start();
        }

        public override void PageThread_Proc()
        {
            // Uses the same lock as the battery loop, so one writer fills its row and advances
            // writeAddr before the other can touch that slot.
            lock (sendBufLock)
            {
            if (NavigationViewModel.Instance.conn_index != -1)
            {

                // Row layout: byte 0 is 8, byte 1 is the command, and byte 2 is the channel read
                // through G24_Channel.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr, 1] = (byte)MASTER_CMD.G24_SET;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr, 2] = G24_Channel;

                // Advancing and then wrapping keeps writeAddr in 0..511; for example, 511 becomes
                // 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
            }
        }

        ManualResetEvent ae_green = new ManualResetEvent(false);
        ManualResetEvent ae_blue = new ManualResetEvent(false);
        /// <summary>
        /// Static, so the lock is shared by every instance of this class, not only the singleton.
        /// </summary>
        private static readonly object sendBufLock = new object();
        private void Battery_ThreadProc()
        {
            while (true)
            {
                ae_blue.WaitOne();

                lock (sendBufLock)
                {
                // conn_index is read once, so every write in this pass targets the same connection
                // entry.
                var idx = NavigationViewModel.Instance.conn_index;
                if (idx != -1)
                {
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.
                        data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.
                        writeAddr, 0] = 8;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.
                        data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.
                        writeAddr, 1] = (byte)MASTER_CMD.BAT;

                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                }

                // While ae_blue stays set, a battery request is queued about every 1.5 seconds.
                // The sleep runs outside the lock.
                Thread.Sleep(1500);
            }
        }

        private void QQGroup_ThreadProc()
        {
            while (true)
            {
                ae_green.WaitOne();

                // Assigning only on a difference means SetProperty fires the first time each
                // number is filled in, not on every 123 ms pass.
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



                Thread.Sleep(123);
            }
        }
        #endregion
    }
}
