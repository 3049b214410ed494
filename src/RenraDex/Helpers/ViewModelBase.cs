using System.ComponentModel;

namespace RenraDex.Helpers
{
    /// <summary>
    /// Base class for view models that raise INotifyPropertyChanged so WPF bindings refresh when a
    /// property changes.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a listener unsubscribing on another
            // thread between the null check and the call cannot leave a null delegate.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
