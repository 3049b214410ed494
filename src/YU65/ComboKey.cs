/*
 * Represents a serializable combo binding: five trigger bitmask words plus one action held in mod,
 * prog or media, chosen by mode. TrigText and CMDText turn these into labels through KeyList
 * tables and cut any text longer than 12 characters to its first 12 plus "...".
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.YU65
{
	[Serializable]
	public class ComboKey
	{
		public int index;
		public byte is_actived;
		public byte isComboMode;
		public uint[] trig_key;
		public KEY_MODE mode;
		public ModKey mod;
		public ProgKey prog;
		public MediaKey media;

		public ComboKey()
		{
			// Five zeroed words let IsUsed and TrigText index 0 through 4. The payloads stay null.
			trig_key = new uint[5];
		}

		public ComboKey(uint[] trig, int index, KEY_MODE mode, ModKey mod, ProgKey prog, MediaKey media)
		{
			this.index = index;
			// The caller's array is stored by reference, and Clone is what copies it.
			trig_key = trig;
			this.mode = mode;
			// The setter sets is_actived to 1 and raises PropertyChanged.
			IsActived = true;
			this.mod = mod;
			this.prog = prog;
			this.media = media;
		}

		/// <summary>
		/// A null mod, prog or media stays null in the copy.
		/// </summary>
		public ComboKey Clone()
		{
			ComboKey comboKey = new ComboKey();
			comboKey.index = index;
			comboKey.is_actived = is_actived;
			comboKey.isComboMode = isComboMode;
			comboKey.trig_key = (uint[])trig_key.Clone();
			comboKey.mode = mode;
			comboKey.mod = mod == null ? null : mod.Clone();
			comboKey.prog = prog == null ? null : prog.Clone();
			comboKey.media = media == null ? null : media.Clone();
			return comboKey;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected internal virtual void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		public int Index
		{
			get
			{
				return index;
			}
			set
			{
				index = value;
				OnPropertyChanged("Index");
			}
		}

		public string TrigText
		{
			get
			{
				string text = "";
				if (trig_key != null)
				{
					// Each word i is tested against the first 15 ScanValueList masks. A full match
					// at mask j maps (i, j) through PhyToAppIndex before keyStr is looked up.
					for (int i = 0; i < 5; i++)
					{
						for (int j = 0; j < 15; j++)
						{
							if ((trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
							{
								if (text != "")
								{
									text += "+";
								}
								byte rowIndex = (byte)i;
								byte colIndex = (byte)j;
								KeyList.PhyToAppIndex(ref rowIndex, ref colIndex);
								text += KeyList.keyStr[(int)rowIndex, (int)colIndex];
							}
						}
					}
				}
				// For example, a 15-character text becomes its first 12 characters plus "...".
				if (text.Length > 12)
				{
					text = text.Substring(0, 12) + "...";
				}
				return text;
			}
		}

		public string CMDText
		{
			get
			{
				switch (this.mode)
				{
					case KEY_MODE.MOD:
						// Type 0 looks up keyStr by keyRow and keyCol. Type 1 checks button, then
						// wheel, then X, then Y, and the first nonzero field wins. Any other type
						// gives "".
						if (mod.type == 0)
						{
							return KeyList.keyStr[(int)mod.keyRow, (int)mod.keyCol];
						}
						if (mod.type != 1)
						{
							return "";
						}
						if (mod.mouseButton != 0)
						{
							return KeyList.mouseStr[(int)mod.mouseButton];
						}
						if (mod.mouseWheel != 0)
						{
							return KeyList.mouseStr[(int)mod.mouseWheel];
						}
						if ((short)mod.mouseX != 0)
						{
							// X is read as signed 16-bit, so 0xFFFF is -1 and selects mouseStr[9],
							// while a positive value selects mouseStr[10].
							if ((short)mod.mouseX > 0)
							{
								return KeyList.mouseStr[10];
							}
							return KeyList.mouseStr[9];
						}
						else
						{
							if (mod.mouseY == 0)
							{
								return "";
							}
							if ((short)mod.mouseY > 0)
							{
								return KeyList.mouseStr[8];
							}
							return KeyList.mouseStr[7];
						}
					case KEY_MODE.MEDIA:
						// media.index counts rows from 1, and the column is log2 of data
						// truncated: 8 gives column 3, and 6 gives about 2.58, which becomes 2.
						return KeyList.mediaStr[(media.index - 1), (int)Math.Log((double)media.data, 2.0)];
					case KEY_MODE.PROG:
					{
						string text = "";
						if (prog != null)
						{
							for (int i = 0; i < (int)prog.step; i++)
							{
								// Only steps with status 1 are listed, so other steps add nothing.
								if (prog.status[i] == 1)
								{
									if (text != "")
									{
										text += "+";
									}
									if (prog.type[i] == 0)
									{
										text += KeyList.keyStr[(int)prog.keyRow[i], (int)prog.keyCol[i]];
									}
									else
									{
										text += KeyList.mouseStr[(int)prog.mouseButton[i]];
									}
								}
							}
						}
						if (text.Length > 12)
						{
							text = text.Substring(0, 12) + "...";
						}
						return text;
					}
				}
				return "";
			}
		}

		public bool IsActived
		{
			get
			{
				if (is_actived != 0)
				{
					return true;
				}
				return false;
			}
			set
			{
				if (value)
				{
					is_actived = 1;
				}
				else
				{
					is_actived = 0;
				}
				OnPropertyChanged("IsActived");
			}
		}

		public bool IsUsed
		{
			get
			{
				// The binding counts as used if any of the five trigger words is nonzero.
				for (int i = 0; i < 5; i++)
				{
					if (trig_key[i] != 0u)
					{
						return true;
					}
				}
				return false;
			}
		}
	}
}
