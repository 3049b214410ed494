/*
 * Wraps one index of a shared ProgKey for data binding. The reference is kept, so setting Interval
 * writes straight into that ProgKey's interval array.
 */
using System;
using System.Security.Cryptography;
using System.ComponentModel;

namespace RenraDex.Keyboard.BraveRel
{
	public class ProgStep : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		internal void NotifyPropertyChanged(string info)
		{
			if (PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		public ProgStep(ProgKey pk, int curstep)
		{
			this._pk = pk;
			this._curstep = curstep;
			// Step is 1-based, so index 0 shows as 1; its setter raises no change notification.
			this.Step = this._curstep + 1;
		}

		public int Step
		{
			get
			{
				return this._step;
			}
			set
			{
				this._step = value;
			}
		}

		public string Name
		{
			get
			{
				// Type 0 reads keyStr through keyRow and keyCol, type 1 reads mouseStr through
				// mouseButton, and any other type throws.
				if(_pk.type[_curstep] == 0)
				{
					return KeyList.keyStr[_pk.keyRow[_curstep], _pk.keyCol[_curstep]];
				}
				else if (_pk.type[_curstep] == 1)
				{
					return KeyList.mouseStr[_pk.mouseButton[_curstep]];
				}
				else
				{
					throw new Exception(ObfuscatorRuntime.HiddenStrings.Get(20134));
				}
			}
		}

		public string Status
		{
			get
			{
				// Any status other than 1 gets the second string, including 0 and values above 1.
				if (_pk.status[_curstep] == 1)
				{
					return ObfuscatorRuntime.HiddenStrings.Get(20174);
				}
				else
				{
					return ObfuscatorRuntime.HiddenStrings.Get(20184);
				}
			}
		}

		public string Interval
		{
			get
			{
                return _pk.interval[_curstep].ToString();
			}
			set
			{
				// Convert.ToUInt16 throws FormatException for non-numeric text and
				// OverflowException above 65535, which leaves the stored value unchanged; null
				// converts to 0.
				this._pk.interval[this._curstep] = Convert.ToUInt16(value);
				this.NotifyPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20198));
			}
		}

		private ProgKey _pk;

		private int _curstep;

		private int _step;
	}
}
