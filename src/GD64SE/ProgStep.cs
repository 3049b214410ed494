/*
 * Exposes one step of a ProgKey, chosen by a zero-based index, as bindable properties. Step shows
 * the index plus one, Name resolves a label through KeyList, Status maps the status byte to one of
 * two strings, and Interval reads and writes the step's interval. Only Interval's setter raises
 * PropertyChanged.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.GD64SE
{
	public class ProgStep : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		internal void NotifyPropertyChanged(string info)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged == null)
			{
				return;
			}
			propertyChanged(this, new PropertyChangedEventArgs(info));
		}

		public ProgStep(ProgKey pk, int curstep)
		{
			this.ProgKeyH = pk;
			this.CurStep = curstep;
			this.Step = this.CurStep + 1;
		}

		public int Step { get; set; }

		public string Name
		{
			get
			{
				// Type 0 reads keyStr by row and column, type 1 reads mouseStr by button index,
				// and any other type throws.
				if (this.ProgKeyH.type[this.CurStep] == 0)
				{
					return KeyList.keyStr[(int)this.ProgKeyH.keyRow[this.CurStep], (int)this.ProgKeyH.keyCol[this.CurStep]];
				}
				if (this.ProgKeyH.type[this.CurStep] == 1)
				{
					return KeyList.mouseStr[(int)this.ProgKeyH.mouseButton[this.CurStep]];
				}
				throw new Exception(ObfuscatorRuntime.HiddenStrings.Get(20134));
			}
		}

		public string Status
		{
			get
			{
				if (this.ProgKeyH.status[this.CurStep] != 1)
				{
					return ObfuscatorRuntime.HiddenStrings.Get(20184);
				}
				return ObfuscatorRuntime.HiddenStrings.Get(20174);
			}
		}

		public string Interval
		{
			get
			{
				return this.ProgKeyH.interval[this.CurStep].ToString();
			}
			set
			{
				// Convert.ToUInt16 throws on non-numeric text or on values above 65535 and turns
				// null into 0, so the stored uint never exceeds 65535.
				this.ProgKeyH.interval[this.CurStep] = Convert.ToUInt16(value);
				this.NotifyPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20198));
			}
		}

		private int CurStep;

		private ProgKey ProgKeyH;
	}
}
