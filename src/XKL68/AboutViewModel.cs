/*
 * Drives the About page as a lazily created singleton view model that reads and writes connection
 * state on NavigationViewModel.Instance. Opening the page starts a battery-poll thread, the base
 * page thread and a thread that publishes three fixed numbers, and sets the events that let them
 * run. Unloading resets those events, so the two local threads block at their next wait. The
 * battery thread and the page-thread procedure each queue one request into the connected device's
 * 512-row send ring under one shared lock. The page also copies the device ID to the clipboard and
 * forwards the lag-test command.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;

namespace RenraDex.Keyboard.XKL68
{
    #region ViewModel
    public class AboutViewModel : Helpers.ViewModelBase
    {

        /// <summary>
        /// Backing field for Instance, created on the first get and replaceable through the setter.
        /// </summary>
        private static AboutViewModel m_instance;
        private bool m_boolNaviEnabled = true;
        private uint group_num = 0;
        private uint group_num2 = 0;
        private uint group_num3 = 0;
        private uint qq_num = 0;
        /// <summary>
        /// Created by NumProcInit and kept for the life of the process; the null check in OPEN
        /// stops a second thread from being started.
        /// </summary>
        Thread numThread = null;
        private string bat_level = ""; 
        /// <summary>
        /// Gate for BatLevelProc: OPEN sets it and unload resets it, so polling pauses while the
        /// page is gone.
        /// </summary>
        ManualResetEvent regled_event = new ManualResetEvent(false);
        /// <summary>
        /// Static, so every instance shares it; both writers of the send ring in this class take
        /// it, so one request's bytes and its writeAddr advance are not interleaved with the
        /// other's.
        /// </summary>
        private static readonly object sendBufLock = new object();
        /// <summary>
        /// Gate for travelNumProc, set and reset together with regled_event.
        /// </summary>
        ManualResetEvent reg_event = new ManualResetEvent(false);
        #region 数据

        public AboutViewModel()
        {
            
        }
        public static AboutViewModel Instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new AboutViewModel();
                return m_instance;
            }
            set { m_instance = value; }
        }

        //启用导航栏
        public bool IsNaviEnabled
        {
            get{ return m_boolNaviEnabled; }
            set {
                m_boolNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }

        public string G24ID
        {
            // Formats the device address as uppercase hex with no prefix, e.g. 0x1A2B gives
            // "1A2B"; COPY_ID puts this same string on the clipboard.
            get { return NavigationViewModel.Instance.g24.addr.ToString("X");  }
        }

        public byte G24_Channel
        {
            get { return NavigationViewModel.Instance.g24.channel; }
            // Only a real change writes the channel and bumps newTaskID; assigning the current
            // value does nothing.
            set
            {
                if (NavigationViewModel.Instance.g24.channel != value)
                {
                    NavigationViewModel.Instance.g24.channel = value;
                    newTaskID++;
                }
            }
        }


        public string Bat_Level
        {
            get { return bat_level; }
            set
            {
                bat_level = value;
                OnPropertyChanged("Bat_Level");
            }
        }

        public uint Group_Num
        {
            get { return group_num; }
            set
            {
                group_num = value;
                OnPropertyChanged("Group_Num");
            }
        }
        public uint Group_Num2
        {
            get { return group_num2; }
            set
            {
                group_num2 = value;
                OnPropertyChanged("Group_Num2");
            }
        }
        public uint Group_Num3
        {
            get { return group_num3; }
            set
            {
                group_num3 = value;
                OnPropertyChanged("Group_Num3");
            }
        }
        public uint QQ_Num
        {
            get { return qq_num; }
            set {
                qq_num = value;
                OnPropertyChanged("QQ_Num");
            }
        }

        #endregion

        #region 命令
        /// <summary>
        /// Routed through PageCmd with "OPEN", so loading takes the same path as the OPEN command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Resetting the events lets each background thread finish its current pass and then
            // block at WaitOne; the threads stay alive for the next OPEN.
            reg_event.Reset();
            regled_event.Reset();
            if (CurPage != null)
                CurPage = null;
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        //电量获取线程
        System.Threading.Thread bat_level_proc;
        
        //初始化数据报发送线程
        public void BatLevelInit()
        {
            // The loop never ends, so IsBackground keeps this thread from holding the process open
            // at exit.
            bat_level_proc = new Thread(BatLevelProc);
            bat_level_proc.Priority = ThreadPriority.Lowest;
            bat_level_proc.IsBackground = true;
            bat_level_proc.Start();
        }
        //初始化数据获取线程
        private void NumProcInit()
        {
            // Same setup as the battery thread; this loop also never ends, and OPEN's null check
            // starts it at most once.
            numThread = new Thread(new ThreadStart(travelNumProc));
            numThread.Priority = ThreadPriority.Lowest;
            numThread.IsBackground = true;
            numThread.Start();
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an AboutPageCmd member, matched
            // case-insensitively ("open" works); anything else makes the cast or Enum.Parse throw.
            switch ((AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true))
            {
                case AboutPageCmd.OPEN:
                    // Threads are created only on the first OPEN; later OPENs just set the events
                    // again so the waiting threads resume.
                    if (bat_level_proc == null)
                        BatLevelInit();
                    regled_event.Set();

                    if (tPage == null)
                        PageThreadInit(30);
                    // mre is set on every OPEN, like the local gates, so the page thread is
                    // released again after an unload.
                    mre.Set();
                    if (numThread == null)
                        NumProcInit();
                    reg_event.Set();
                    IsEnabled = true;
                    break;
                case AboutPageCmd.COPY_ID:
                    //复制公网ID到剪切板
                    Clipboard.SetDataObject(G24ID);
                    break;
                case AboutPageCmd.LAG_TEST://延迟测试按钮
                    NavigationViewModel.Instance.LAG_TEST_CMD();
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            lock (sendBufLock)
            {
            // A conn_index of -1 means no device, and nothing is queued. Otherwise one row is
            // written: column 0 holds TYPE 0x08, column 1 holds CMD 0x0f and column 2 holds the
            // current G24_Channel.
            if (NavigationViewModel.Instance.conn_index != -1)//已连接
            {
                //触发读界面寄存器数据
                //write to sendbuf,writeaddr++
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;     //TYPE
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0f;     //CMD
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = G24_Channel;    //para1
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The ring has 512 rows: at 511 the increment gives 512, this turns it into 0, and
                // the next request goes into row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
            }
        }

        private void BatLevelProc()
        {
            while (true)
            {
                regled_event.WaitOne();
                lock (sendBufLock)
                {
                // Reads conn_index once, so both byte writes and the index advance go to the same
                // device even if the shared index changes during this pass.
                var idx = NavigationViewModel.Instance.conn_index;
                if (idx != -1)//已连接
                {
                    //触发读界面寄存器数据
                    //write to sendbuf,writeaddr++
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 0x08;     //TYPE
                    // Request row with TYPE 0x08 and CMD 0xb1 and no parameter byte.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 0xb1;     //CMD
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                }
                // Sleeps outside the lock so the page thread can queue between polls, giving about
                // one request every 1.5 seconds while the gate is set.
                System.Threading.Thread.Sleep(1500);
            }
        }
        private void travelNumProc()
        {
            uint num1,num2,num3;
            

            while (true)
            {
                // Blocks here while the page is unloaded.
                reg_event.WaitOne();
                #region 幸运数字
                 // Fixed values: num2 goes to Group_Num, num3 to Group_Num2 and num1 to
                 // Group_Num3.
                 num1 = 976205790;
                 num2 = 233721336;
                 num3 = 100378802;
                 // Compares before assigning, so PropertyChanged fires only when a value differs;
                 // unless something else changed the property, only the first pass writes, and
                 // later passes every 123 ms do nothing.
                 if (num2 != Group_Num)
                        Group_Num = num2;
                    if (num3 != Group_Num2)
                        Group_Num2 = num3;
                 if (num1 != Group_Num3)
                        Group_Num3 = num1;
                #endregion
                System.Threading.Thread.Sleep(123);
            }
        }
        #endregion


    }
    #endregion
}
