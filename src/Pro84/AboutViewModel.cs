/*
 * A WPF view model for an about page that runs two low-priority background loops, each gated by
 * its own manual-reset event. The OPEN page command starts each thread the first time it is needed
 * and then signals both events; unloading resets the events, so the loops block at their next wait
 * instead of ending. One loop queues a two-byte request into the connected device's send ring
 * buffer every 1.5 seconds. The other holds three group-number properties at fixed values.
 * Instance lazily creates a shared object on first read, and its setter can replace it.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.Pro84
{
    public class AboutViewModel : ViewModelBase
    {
        public AboutViewModel()
        {
        }

        #region 单例模式
        private static AboutViewModel _Instance = null;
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

            set { _Instance = value; }
        }
        #endregion

        #region IsEnable
        private bool _IsNaviEnabled = true;

        public bool IsNaviEnabled
        {
            get { return _IsNaviEnabled; }
            set { _IsNaviEnabled = value; OnPropertyChanged("IsNaviEnabled"); }
        }
        #endregion

        #region 电池电量
        private string _Bat_Level = "";

        public string Bat_Level
        {
            get { return _Bat_Level; }
            set { _Bat_Level = value; OnPropertyChanged("Bat_Level"); }
        }
		#endregion
		#region 设备文件夹
		private uint _Group_Num = 0;
        public uint Group_Num
        {
            get { return _Group_Num; }
            set { _Group_Num = value; OnPropertyChanged("Group_Num"); }
        }
		private uint _Group_Num2 = 0;
        public uint Group_Num2
        {
            get { return _Group_Num2; }
            set { _Group_Num2 = value; OnPropertyChanged("Group_Num2"); }
        }
		private uint _Group_Num3 = 0;
        public uint Group_Num3
        {
            get { return _Group_Num3; }
            set { _Group_Num3 = value; OnPropertyChanged("Group_Num3"); }
        }
        #endregion

        #region QQ群号
        private uint _QQ_Num = 0;

        public uint QQ_Num
        {
            get { return _QQ_Num; }
            set { _QQ_Num = value; OnPropertyChanged("QQ_Num"); }
        }
        #endregion

        /// <summary>
        /// Loading goes through PageCmd with "OPEN", so loading and an explicit OPEN command share
        /// the same start-up path.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Resetting both events pauses the worker threads at their next WaitOne; the threads stay
        /// alive and carry on when a later OPEN sets the events again.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
			wGroup.Reset();
			wWorker.Reset();
			if (CurPage != null)
			{
				CurPage = null;
			}
			base.UnloadedCmd_Execute(parameter);
		}

        #region 页面切换的Command
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "open" also matches. An unknown name throws
            // ArgumentException, and a non-string parameter fails the cast.
            AboutPageCmd cMD = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);
            switch (cMD)
            {
                case AboutPageCmd.OPEN:
					// pWorker stays non-null after the first OPEN, so each instance creates this
					// thread only once; later OPENs only signal it.
					if (pWorker == null)
					{
						BatLevelInit();
					}
					wWorker.Set();

					if (pLabel == null)
					{
						LabelInit();
					}
					wGroup.Set();

					IsEnabled = true;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 功能模块区

		#region 0x11
		private Thread pWorker;
        public void BatLevelInit()
        {
            pWorker = new Thread(CheckBatLevel);
            pWorker.Priority = ThreadPriority.Lowest;
            pWorker.IsBackground = true;
            pWorker.Start();
        }

        ManualResetEvent wWorker = new ManualResetEvent(false);

        private void CheckBatLevel()
        {
			while (true)
			{
				wWorker.WaitOne();

				// An index of -1 means no device is connected, so nothing is queued, but the loop
				// still sleeps before checking again.
				int idx = NavigationViewModel.Instance.conn_index;
				if (idx != -1)
				{
					try
					{
						// The request takes the row at writeAddr, and the index then wraps at 512,
						// for example 511 becomes 512 and then 0. An index outside the list or the
						// buffer is caught below, and that cycle's request is dropped.
						var w = NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr;
						NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[w, 0] = 0x08;
						NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[w, 1] = 0xB1;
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

				// The delay applies whether or not a request was queued.
				Thread.Sleep(500 + 1000); //delay 1500 ms
			}

		}
		#endregion


		#region 0xed 0xee 0xef
		ManualResetEvent wGroup = new ManualResetEvent(false);
		private Thread pLabel;
		private void LabelInit()
        {
			pLabel = new Thread(LabelCheck);
			pLabel.Priority = ThreadPriority.Lowest;
			pLabel.IsBackground = true;
			pLabel.Start();
		}
        private void LabelCheck()
        {
			while (true)
			{
				wGroup.WaitOne();

				// Each value is compared before it is assigned, so a change notification fires
				// only when the value differs. After the first pass, a value changed elsewhere is
				// restored within about 123 ms.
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
		#endregion
	}
}
