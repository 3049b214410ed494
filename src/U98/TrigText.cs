/*
 * Wraps a string and raises PropertyChanged each time Text is assigned.
 */
using System.ComponentModel;

namespace RenraDex.Keyboard.U98
{
	public class TrigText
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

		/// <summary>
		/// Sets the field directly, so construction raises no event.
		/// </summary>
		public TrigText(string s)
		{
			text = s;
		}

		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
				// Fires even when the new value equals the old one; the property name comes from a
				// string table lookup.
				OnPropertyChanged(Messages.StringTable.Get(25128));
			}
		}
	}
}
