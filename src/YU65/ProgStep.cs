/*
 * Wraps one step of a ProgKey for display by reading the key's arrays at a fixed zero-based index.
 * Only Interval writes back into the shared ProgKey and raises PropertyChanged.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.YU65
{
	public class ProgStep : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		internal void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public ProgStep(ProgKey pk, int curstep)
		{
			this.pk = pk;
			icurstep = curstep;
			// Step is one-based, so curstep 0 shows as 1.
			Step = icurstep + 1;
		}
		ProgKey pk;
		int icurstep;
		int _Step;

		public int Step
		{
			get
			{
				return this._Step;
			}
			set
			{
				this._Step = value;
			}
		}

		public string Name
		{
			get
			{
				// Any type other than 0 or 1 throws.
				if (pk.type[icurstep] == 0)
				{
					return KeyList.keyStr[(int)pk.keyRow[icurstep], (int)pk.keyCol[icurstep]];
				}
				if (pk.type[icurstep] == 1)
				{
					return KeyList.mouseStr[(int)pk.mouseButton[icurstep]];
				}
				throw new Exception("Progkey error.");
			}
		}
		
		public string Status
		{
			get
			{
				if (pk.status[icurstep] == 1)
				{
					return "Press";
				}
				return "Release";
			}
		}
		
		public string Interval
		{
			get
			{
				return pk.interval[icurstep].ToString();
			}
			set
			{
				// Text that is not a number throws FormatException, text outside 0 to 65535 throws
				// OverflowException, and null stores 0.
				pk.interval[icurstep] = Convert.ToUInt16(value);
				OnPropertyChanged("Interval");
			}
		}
	}
}
