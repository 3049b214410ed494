/*
 * Wraps a string and raises PropertyChanged named "Text" each time the setter runs, even when the
 * value is unchanged.
 */
using System.ComponentModel;

namespace RenraDex.Keyboard.MC65
{
    public class TrigText
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            // Reads the event into a local first, so a subscriber leaving between the check and
            // the call cannot cause a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private string str = "";

        public TrigText(string s)
        {
            str = s;
        }

        public string Text
        {
            get { return str; }
            set
            {
                str = value;
                OnPropertyChanged("Text");

            }
        }
    }
}
