/*
 * Handles the welcome page's load and unload commands and runs two worker threads that pause and
 * resume on manual-reset events. Loading starts each thread only if it has not started yet, then
 * sets both events. Unloading resets the events, so each loop halts at its next WaitOne. One
 * thread watches the main view model and calls Restart when it stays busy too long; the other
 * keeps three group numbers at fixed values.
 */
using System.Threading;
using System.Windows;
using System.Runtime.CompilerServices;
using ObfuscatorRuntime;

namespace RenraDex
{
	public class WelcomeViewModel : Helpers.ViewModelBase
	{
		/// <summary>
		/// Holds the watchdog's owner and its count of busy checks in a row. Run blocks on the
		/// owner's event, so it only checks, about every 300 ms, while that event is set.
		/// </summary>
		private sealed class WatchdogState
		{
			public WelcomeViewModel owner;

			public uint busyCount;

			public WatchdogState()
			{
			}

			internal void Run()
			{
				while (true)
				{
					this.owner.watchdogEvent.WaitOne();
					Thread.Sleep(300);
					// A check counts as busy if any one of these three conditions holds.
					if (!MainWindowViewModel.Instance.MainEnabled || !MainWindowViewModel.Instance.MainHitTestVisible || MainWindowViewModel.Instance.EnabledLevel < 0)
					{
						this.busyCount += 1u;
					}
					else
					{
						this.busyCount = 0u;
					}
					// Restart fires on the 34th busy check in a row, about 34 × 300 ms ≈ 10 s. A
					// single ready check before that sets the count back to zero.
					if (this.busyCount > 33u)
					{
						MainWindowViewModel.Restart(HiddenStrings.Get(245396));
					}
				}
			}
		}

		private static WelcomeViewModel instance;

		private bool isFnPressed;

		private bool isLoading;

		private bool isFirstLoad;

		private Thread watchdogThread;

		private Thread groupThread;

		private uint groupNum;

		private uint groupNum2;

		private uint groupNum3;

		public const uint g1 = 233475758u;

		public const uint g2 = 245502u;

		public const uint g3 = 76u;

		public const uint g4 = 133342534u;

		public const uint g5 = 742484454u;

		private ManualResetEvent watchdogEvent = new ManualResetEvent(false);

		private ManualResetEvent groupEvent = new ManualResetEvent(false);

		public static WelcomeViewModel Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new WelcomeViewModel();
				}
				return instance;
			}
			set
			{
				instance = value;
			}
		}

		public bool IsFnPressed
		{
			get
			{
				return isFnPressed;
			}
			set
			{
				isFnPressed = value;
				OnPropertyChanged(HiddenStrings.Get(16698));
			}
		}

		public bool IsLoading
		{
			get
			{
				return isLoading;
			}
			set
			{
				isLoading = value;
				OnPropertyChanged(HiddenStrings.Get(16724));
			}
		}

		public bool IsFirstLoad
		{
			get
			{
				return isFirstLoad;
			}
			set
			{
				isFirstLoad = value;
				OnPropertyChanged(HiddenStrings.Get(16746));
			}
		}

		public WelcomeViewModel()
			: base()
		{
		}

		public override bool LoadedCmd_CanExecute(object parameter)
		{
			return true;
		}

		/// <summary>
		/// Resetting does not stop a pass that is already past WaitOne; that pass finishes, and the
		/// thread then blocks.
		/// </summary>
		public override void UnloadedCmd_Execute(object parameter)
		{
			groupEvent.Reset();
			watchdogEvent.Reset();
			MainWindowViewModel.Instance.PageCmd.Execute(HiddenStrings.Get(16772));
		}

		public override void LoadedCmd_Execute(object parameter)
		{
			IsLoading = true;
			// Because of the null checks, later loads reuse the running threads and only set their
			// events again.
			if (groupThread == null)
			{
				StartGroupThread();
			}
			groupEvent.Set();
			if (watchdogThread == null)
			{
				EnableDetectedInit();
			}
			watchdogEvent.Set();
			PageCmd.Execute(HiddenStrings.Get(16800));
		}

		public void EnableDetectedInit()
		{
			WelcomeViewModel.WatchdogState state = new WelcomeViewModel.WatchdogState();
			state.owner = this;
			state.busyCount = 0u;
			watchdogThread = new Thread(new ThreadStart(state.Run));
			watchdogThread.Priority = ThreadPriority.Highest;
			watchdogThread.Start();
		}

		private void StartGroupThread()
		{
			groupThread = new Thread(GroupLoop);
			groupThread.Priority = ThreadPriority.Lowest;
			groupThread.IsBackground = true;
			groupThread.Start();
		}

		public uint Group_Num
		{
			get
			{
				return groupNum;
			}
			set
			{
				groupNum = value;
				OnPropertyChanged(HiddenStrings.Get(16812));
			}
		}

		public uint Group_Num2
		{
			get
			{
				return groupNum2;
			}
			set
			{
				groupNum2 = value;
				OnPropertyChanged(HiddenStrings.Get(16834));
			}
		}

		public uint Group_Num3
		{
			get
			{
				return groupNum3;
			}
			set
			{
				groupNum3 = value;
				OnPropertyChanged(HiddenStrings.Get(16858));
			}
		}

		public override bool PageCmd_CanExecute(object parameter)
		{
			return true;
		}

		/// <summary>
		/// ToString is called on parameter, so it must not be null; any other value does nothing.
		/// </summary>
		public override void PageCmd_Execute(object parameter)
		{
			if (parameter.ToString() == HiddenStrings.Get(16882))
			{
				IsEnabled = false;
			}
		}

		private void GroupLoop()
		{
			while (true)
			{
				groupEvent.WaitOne();
				// Each setter raises PropertyChanged, so comparing first keeps the pass every 433
				// ms from raising it when nothing has changed.
				if (Group_Num != 233721336)
				{
					Group_Num = 233721336u;
				}
				if (Group_Num2 != 100378802)
				{
					Group_Num2 = 100378802u;
				}
				if (Group_Num3 != 976205790)
				{
					Group_Num3 = 976205790u;
				}
				Thread.Sleep(433);
			}
		}
	}
}
