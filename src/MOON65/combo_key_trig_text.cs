/*
 * Wraps one string for data binding: setting Text stores it and raises PropertyChanged for "Text",
 * while the constructor stores its argument without raising the event.
 */
using System.ComponentModel;

namespace RenraDex.Keyboard.MOON65
{
    public class combo_key_trig_text : INotifyPropertyChanged
    {

        private string text;

        public event PropertyChangedEventHandler PropertyChanged;

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public combo_key_trig_text(string s)
        {
            this.text = s;
        }

        public string Text
        {
            get { return this.text; }
            // Raises the event even when the new value equals the old one.
            set { this.text = value; OnPropertyChanged("Text"); }
        }
    }
}
