namespace RenraDex.Helpers
{
    /// <summary>
    /// Base class for view models that raise INotifyPropertyChanged so WPF bindings refresh when a
    /// property changes. The full base is the global Helpers.ViewModelBase; this name reaches it.
    /// </summary>
    public class ViewModelBase : global::Helpers.ViewModelBase
    {
    }

    public class RelayCommand : global::Helpers.RelayCommand
    {
        public RelayCommand(System.Action<object> execute) : base(execute) { }
        public RelayCommand(System.Action<object> execute, System.Predicate<object> canExecute) : base(execute, canExecute) { }
    }
}
