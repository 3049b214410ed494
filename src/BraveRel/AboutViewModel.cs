/*
 * Backs the About page through one shared instance. Loading passes a fixed string to
 * PageCmd.Execute, and an OPEN command in PageCmd_Execute starts two low-priority background loops
 * the first time and then opens their gates. One loop queues a two-byte entry into the connected
 * device's send ring every 1.5 s, and the other keeps the three group numbers at fixed values
 * every 123 ms. Unloading closes both gates, so the loops pause in WaitOne rather than end.
 */
using System;
using System.Threading;
using System.Windows;
using System.Xml.Serialization;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.BraveRel
{
	public class AboutViewModel : ViewModelBase
	{
		public AboutViewModel()
		{
		}

		/// <summary>
		/// Created on the first read while the field is null; assigning null makes the next read
		/// build a fresh instance.
		/// </summary>
		public static AboutViewModel Instance
		{
			get
			{
				if (AboutViewModel._AboutViewModel == null)
				{
					AboutViewModel._AboutViewModel = new AboutViewModel();
				}
				return AboutViewModel._AboutViewModel;
			}
			set
			{
				AboutViewModel._AboutViewModel = value;
			}
		}

		public bool IsNaviEnabled
		{
			get
			{
				return this._isNaviEnabled;
			}
			set
			{
				this._isNaviEnabled = value;
				// Each setter stores the field first and then raises NotifyPropertyChanged with a
				// name string from HiddenStrings.Get, so bindings read the new value.
				this.NotifyPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20416));
			}
		}

		public string Bat_Level
		{
			get
			{
				return this._Bat_Level;
			}
			set
			{
				this._Bat_Level = value;
				this.NotifyPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20446));
			}
		}

		public uint Group_Num
		{
			get
			{
				return this._Group_Num;
			}
			set
			{
				this._Group_Num = value;
				this.NotifyPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(16812));
			}
		}

		public uint Group_Num2
		{
			get
			{
				return this._Group_Num2;
			}
			set
			{
				this._Group_Num2 = value;
				this.NotifyPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(16834));
			}
		}

		public uint Group_Num3
		{
			get
			{
				return this._Group_Num3;
			}
			set
			{
				this._Group_Num3 = value;
				this.NotifyPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(16858));
			}
		}

		public uint QQ_Num
		{
			get
			{
				return this._QQ_Num;
			}
			set
			{
				this._QQ_Num = value;
				this.NotifyPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20468));
			}
		}

		public override void LoadedCmd_Execute(object parameter)
		{
			PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
		}

		/// <summary>
		/// Resetting the events blocks each loop at its next WaitOne; the threads stay alive for
		/// the next OPEN.
		/// </summary>
		public override void UnloadedCmd_Execute(object parameter)
		{
			this.ProgKey_Refresh.Reset();
			this.batLevelReset.Reset();
			if(this.CurPage != null)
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
			// The parameter must be a string naming an AboutPageCmd member, matched ignoring case;
			// a non-string throws InvalidCastException and an unknown name throws
			// ArgumentException.
			AboutPageCmd aboutPageCmd = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true);
			if (aboutPageCmd != AboutPageCmd.OPEN)
			{
				return;
			}
			// Each thread is created once per instance; later OPEN commands only set the events
			// again, which resumes loops paused by UnloadedCmd_Execute.
			if(this.BatLevelRefreshThread == null)
			{
				this.BatLevelInit();
			}
			this.batLevelReset.Set();
			if (this.RefreshQQ_Thread == null)
			{
				this.Page_Refresh_Init();
			}
			this.ProgKey_Refresh.Set();
            this.IsEnabled = true;
		}

		public void BatLevelInit()
		{
			this.BatLevelRefreshThread = new Thread(new ThreadStart(this.BatLevelRefresh));
			this.BatLevelRefreshThread.Priority = ThreadPriority.Lowest;
			// A background thread does not keep the process alive, and neither loop ever returns.
			this.BatLevelRefreshThread.IsBackground = true;
			this.BatLevelRefreshThread.Start();
		}

		private void Page_Refresh_Init()
		{
			this.RefreshQQ_Thread = new Thread(new ThreadStart(this.RefreshQQ));
			this.RefreshQQ_Thread.Priority = ThreadPriority.Lowest;
			this.RefreshQQ_Thread.IsBackground = true;
            this.RefreshQQ_Thread.Start();
		}

		private void BatLevelRefresh()
		{
			while (true)
			{
				this.batLevelReset.WaitOne();
                var idx = NavigationViewModel.Instance.conn_index;
                // At -1 nothing is queued and the loop only sleeps.
                if (idx != -1)
				{
                    // Writes the bytes 8 and 177 into the slot at writeAddr, then advances
                    // writeAddr modulo 512, so 511 wraps to 0.
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 8;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 177;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
				}
				Thread.Sleep(1500);
			}
		}

		private void RefreshQQ()
		{
			while (true)
			{
				this.ProgKey_Refresh.WaitOne();
				// Comparing first means PropertyChanged fires only on the first pass after a
				// change, not every 123 ms.
				if (this.Group_Num != 233721336U)
				{
					this.Group_Num = 233721336U;
				}
				if (this.Group_Num2 != 100378802U)
				{
					this.Group_Num2 = 100378802U;
				}
				if (this.Group_Num3 != 976205790U)
				{
					this.Group_Num3 = 976205790U;
				}
				Thread.Sleep(123);
			}
		}

		private static AboutViewModel _AboutViewModel;

		private uint _Group_Num;

		private uint _Group_Num2;

		private uint _Group_Num3;

		private uint _QQ_Num;

		private bool _isNaviEnabled = true;

		private string _Bat_Level = "";

		/// <summary>
		/// Both events start unset, so each loop blocks until PageCmd_Execute sets it.
		/// </summary>
		private ManualResetEvent ProgKey_Refresh = new ManualResetEvent(false);

		private ManualResetEvent batLevelReset = new ManualResetEvent(false);

		private Thread RefreshQQ_Thread;

		private Thread BatLevelRefreshThread;
	}
}
