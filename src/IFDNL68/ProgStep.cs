/*
 * Presents one step of a ProgKey as a bindable row: the constructor stores the program and a
 * zero-based index, Step shows it one-based, and Name, Status and Interval read that index in the
 * program's parallel arrays. Setting Interval writes into the shared ProgKey and raises
 * PropertyChanged.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.IFDNL68
{
	public class ProgStep : INotifyPropertyChanged
	{
		private ProgKey progKey;

		private int curStep;

		private int step;

		public event PropertyChangedEventHandler PropertyChanged;

		internal void NotifyPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public ProgStep(ProgKey pk, int curstep)
		{
			this.progKey = pk;
			this.curStep = curstep;
			this.Step = this.curStep + 1;
		}

		public int Step
		{
			get
			{
				return this.step;
			}
			set
			{
				this.step = value;
			}
		}

		public string Name
		{
			get
			{
				// Type 0 looks up the name by row and column, type 1 by mouse button; any other
				// type throws.
				if (this.progKey.type[this.curStep] == 0)
				{
					return KeyList.keyStr[(int)this.progKey.keyRow[this.curStep], (int)this.progKey.keyCol[this.curStep]];
				}
				if (this.progKey.type[this.curStep] == 1)
				{
					return KeyList.mouseStr[(int)this.progKey.mouseButton[this.curStep]];
				}
				throw new Exception(ObfuscatorRuntime.HiddenStrings.Get(20134));
			}
		}

		public string Status
		{
			get
			{
				if (this.progKey.status[this.curStep] == 1)
				{
					return ObfuscatorRuntime.HiddenStrings.Get(20174);
				}
				return ObfuscatorRuntime.HiddenStrings.Get(20184);
			}
		}

		public string Interval
		{
			get
			{
				return this.progKey.interval[this.curStep].ToString();
			}
			set
			{
				// Parses the text as a 16-bit value, so non-numeric input or values above 65535
				// throw before anything is stored.
				this.progKey.interval[this.curStep] = Convert.ToUInt16(value);
				this.NotifyPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20198));
			}
		}
	}
}
