/*
 * Wraps a string and raises PropertyChanged named "Text" each time Text is set, even to an equal
 * value, while the constructor stores its argument without raising anything.
 */
using System.ComponentModel;

namespace RenraDex.Keyboard.U87
{
    public class TrigText
    {
        public event PropertyChangedEventHandler PropertyChanged;
        string mText;
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so raising is skipped.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public TrigText(string s)
        {
            mText = s;
        }
        public string Text
        {
            get { return mText; }
            set {
                mText = value;
                OnPropertyChanged("Text");
            }
        }

    }
}
