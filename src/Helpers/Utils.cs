/*
 * Supplies WPF MVVM plumbing: RelayCommand wraps delegates as an ICommand, and ViewModelBase
 * raises PropertyChanged under many method names and owns three such commands. ViewModelBase can
 * also run a polling worker thread. PageThreadInit starts it, PageSignal gates it, and the
 * oldTaskID/newTaskID pair decides when PageThread_Proc runs, while UnloadedCmd_Execute pauses it
 * again.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using RenraDex;

namespace Helpers
{
    /// <summary>
    /// Adapts an execute delegate and an optional can-execute predicate to ICommand, so a view
    /// model method can be bound as a command.
    /// </summary>
    public class RelayCommand : ICommand
    {
        #region Fields

        readonly Action<object> _execute;
        readonly Predicate<object> _canExecute;

        #endregion // Fields

        #region RelayCommand

        /// <summary>
        /// Creates a new command that can always execute.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }
        #endregion // RelayCommand

        #region ICommand Members

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // A command built without a predicate is always enabled.
            return _canExecute == null ? true : _canExecute(parameter);
        }

        /// <summary>
        /// Forwards subscriptions to CommandManager.RequerySuggested, so WPF re-queries CanExecute
        /// on its own input and focus triggers; there is no method here to raise the event
        /// directly.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        #endregion // ICommand Members
    }

	public class ViewModelBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// When info is omitted, CallerMemberName supplies the calling member's name; the null
		/// check skips raising when nothing is subscribed.
		/// </summary>
		public virtual void OnPropertyChanged([CallerMemberName] String info = null)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		// The other names view models raise PropertyChanged by; each hands on to OnPropertyChanged.
		public void NotifyPropertyChanged([CallerMemberName] String info = null) => OnPropertyChanged(info);
		public void RaisePropertyChanged([CallerMemberName] String info = null) => OnPropertyChanged(info);
		/// <summary>
		/// Takes the member name from a lambda such as () =&gt; CurPage, giving "CurPage"; a body
		/// that is not a member access fails the cast with InvalidCastException.
		/// </summary>
		public void RaisePropertyChanged<T>(Expression<Func<T>> property) => OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
		public void RaisePropertyChangedEvent(String info) => OnPropertyChanged(info);
		public void Notify(String info) => OnPropertyChanged(info);
		public void NotifyChanged(String info) => OnPropertyChanged(info);
		public void Changed(String info) => OnPropertyChanged(info);
		public void SetProperty(String info) => OnPropertyChanged(info);
		public void SetProperty<T>(Expression<Func<T>> property) => RaisePropertyChanged(property);
		/// <summary>
		/// Assigns and raises every time, even when value equals the current field.
		/// </summary>
		public void SetProperty<T>(ref T field, T value, Expression<Func<T>> property) { field = value; RaisePropertyChanged(property); }
		public void PropertyChange<T>(Expression<Func<T>> property) => RaisePropertyChanged(property);
		public void setParaChangedState(String info) => OnPropertyChanged(info);
		public void AnnounceAbout(String info) => OnPropertyChanged(info);
		public void Refresh(String info) => OnPropertyChanged(info);
		public void UpdateProp(String info) => OnPropertyChanged(info);
		public void PropertyChangedSupport(String info) => OnPropertyChanged(info);

		/// <summary>
		/// Worker thread state: tPage stays null until PageThreadInit runs, and that thread
		/// compares the two IDs to spot new work.
		/// </summary>
		public System.Threading.Thread tPage;
		public UInt32 oldTaskID;
		public UInt32 newTaskID;
		public System.Threading.ManualResetEvent PageSignal;
		// mre is the old name of PageSignal.
		public System.Threading.ManualResetEvent mre { get => PageSignal; set => PageSignal = value; }
		public ViewModelBase()
		{
			LoadedCmd = new RelayCommand(LoadedCmd_Execute, LoadedCmd_CanExecute);
			UnloadedCmd = new RelayCommand(UnloadedCmd_Execute, UnloadedCmd_CanExecute);
			PageCmd = new RelayCommand(PageCmd_Execute, PageCmd_CanExecute);
		}

		private Uri _curpage;
		public Uri CurPage
		{
			get => _curpage;
			set
			{
				_curpage = value;
				OnPropertyChanged("CurPage");
			}
		}

		private bool _isenabled = true;
		public bool IsEnabled
		{
			get => _isenabled;
			set
			{
				_isenabled = value;
				OnPropertyChanged("IsEnabled");
			}
		}

		private RelayCommand _cmd_loaded;
		public RelayCommand LoadedCmd
		{
			get => _cmd_loaded;
			set => _cmd_loaded = value;
		}

		public virtual bool LoadedCmd_CanExecute(object parameter)
		{
			return true;
		}
		public virtual void LoadedCmd_Execute(object parameter)
		{
		}

		private RelayCommand _cmd_unloaded;
		public RelayCommand UnloadedCmd
		{
			get => _cmd_unloaded;
			set => _cmd_unloaded = value;
		}
		public virtual bool UnloadedCmd_CanExecute(object parameter)
		{
			return true;
		}
		/// <summary>
		/// Resetting PageSignal makes the worker block at its next WaitOne, and copying newTaskID
		/// into oldTaskID drops any work it has not yet picked up.
		/// </summary>
		public virtual void UnloadedCmd_Execute(object parameter)
		{
			//接流程中如果按换页，就要停掉这个线程
			if (tPage != null)
			{
				PageSignal.Reset();
				oldTaskID = newTaskID;
			}
		}

		private RelayCommand _cmd_page;
		public RelayCommand PageCmd
		{
			get => _cmd_page;
			set => _cmd_page = value;
		}
		public virtual bool PageCmd_CanExecute(object parameter)
		{
			return true;
		}
		public virtual void PageCmd_Execute(object parameter)
		{
		}

		public virtual void PageThread_Proc()
		{ }

		public void PageThreadInit(int delay)
		{
			// The event starts unset, so the new thread blocks at once until some code calls
			// PageSignal.Set.
			PageSignal = new System.Threading.ManualResetEvent(false);
			tPage = new System.Threading.Thread(() => {
				while (true)
				{
					PageSignal.WaitOne();
					// Work runs once per ID change: with oldTaskID 4 and newTaskID 5, this pass
					// sets oldTaskID to 5 and calls PageThread_Proc, and later passes skip it
					// until newTaskID changes again.
					if (oldTaskID != newTaskID)
					{
						oldTaskID = newTaskID;
						PageThread_Proc();
					}
					// While the signal stays set, the loop polls every delay milliseconds.
					System.Threading.Thread.Sleep(delay);
				}
			});
			tPage.Priority = System.Threading.ThreadPriority.Highest;
			// A foreground thread keeps the process running while its loop is alive.
			tPage.IsBackground = false;
			tPage.Start();
		}
	}
}
