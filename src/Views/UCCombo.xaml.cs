/*
 * Wraps one string whose Text setter stores the value and then raises PropertyChanged.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using RenraDex.Keyboard.Class;

namespace RenraDex.Keyboard.Views
{
	public class TrigText
	{
		private string trigText;

		public event PropertyChangedEventHandler PropertyChanged;

		protected internal virtual void OnPropertyChanged(string propertyName)
		{
			// Skips the raise when no handler is subscribed, avoiding a call through null.
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public TrigText(string s)
		{
			this.trigText = s;
		}

		public string Text
		{
			get
			{
				return this.trigText;
			}
			set
			{
				this.trigText = value;
				// Raised on every set, even when the new value equals the old one.
				this.OnPropertyChanged(EncodedStrings.Get(25128));
			}
		}
	}
}
