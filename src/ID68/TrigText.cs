/*
 * Holds one string and reports changes to it through INotifyPropertyChanged. Setting Text stores
 * the value and raises PropertyChanged with the name "Text". The constructor sets the field
 * directly and raises nothing.
 */
using System.ComponentModel;

namespace RenraDex.Keyboard.ID68
{
    public class TrigText : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public TrigText(string s)
        {
            str = s;
        }

        private string str;

        public string Text
        {
            get
            {
                return this.str;
            }
            // Raises the event on every assignment, even when the new value equals the old one.
            set
            {
                this.str = value;
                OnPropertyChanged("Text");
            }
        }
    }
}
