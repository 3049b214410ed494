/*
 * Wraps one string so that a PropertyChanged handler hears "Text" each time Text is set, even to
 * an unchanged value; the constructor stores its string without raising the event.
 */
using System.ComponentModel;

namespace RenraDex.Keyboard.MixSe64;

public class TrigText
{
    protected internal virtual void OnPropertyChanged(string propertyName)
    {
        // With no handler attached, setting Text only stores the value.
        if (this.PropertyChanged != null)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    private string text;
    public string Text
    {
        get
        {
            return text;
        }
        set
        {
            text = value;
            OnPropertyChanged("Text");
        }
    }
    public TrigText(string s)
    {
        text = s;
    }
    public event PropertyChangedEventHandler PropertyChanged;
}
