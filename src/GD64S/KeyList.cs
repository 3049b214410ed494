/*
 * Holds static lookup tables and serializable data classes for a keyboard's key grid and its
 * programmed keys. KeyList has a table of byte pairs with 255 meaning "no entry", plus display
 * text for grid cells and mouse actions; IsPhyKey filters a row/column pair, and EnterDetected can
 * override one. FullKeyProg holds a 5×14 grid of Key cells, and each cell may hold a ModKey,
 * ProgKey and MediaKey; those three offer Clone methods that copy all their data. ProgStep exposes
 * one position of a ProgKey's parallel arrays as text by way of KeyList's tables, and writes
 * edited intervals back into the same ProgKey.
 */
using System;
using System.Windows;

namespace RenraDex.Keyboard.GD64S
{
	public class KeyList
	{
		/// <summary>
		/// Each row is a pair of bytes, and a pair of byte.MaxValue (255) marks an entry with
		/// nothing mapped, the same marker IsPhyKey rejects. The non-255 pairs use first values 0
		/// to 5 and second values 0 to 20, matching keyStr's row and column ranges.
		/// </summary>
		public static readonly byte[,] VK_TO_INDEX = new byte[,]
		{
			{
				byte.MaxValue,
				byte.MaxValue
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				1,
				13
			},
			{
				2,
				0
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				3,
				13
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				0,
				16
			},
			{
				3,
				0
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				1,
				0
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				5,
				5
			},
			{
				1,
				16
			},
			{
				2,
				16
			},
			{
				2,
				15
			},
			{
				1,
				15
			},
			{
				5,
				11
			},
			{
				4,
				12
			},
			{
				5,
				13
			},
			{
				5,
				12
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				0,
				14
			},
			{
				1,
				14
			},
			{
				4,
				13
			},
			{
				255,
				255
			},
			{
				1,
				10
			},
			{
				1,
				1
			},
			{
				1,
				2
			},
			{
				1,
				3
			},
			{
				1,
				4
			},
			{
				1,
				5
			},
			{
				1,
				6
			},
			{
				1,
				7
			},
			{
				1,
				8
			},
			{
				1,
				9
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				3,
				1
			},
			{
				4,
				5
			},
			{
				4,
				3
			},
			{
				3,
				3
			},
			{
				2,
				3
			},
			{
				3,
				4
			},
			{
				3,
				5
			},
			{
				3,
				6
			},
			{
				2,
				8
			},
			{
				3,
				7
			},
			{
				3,
				8
			},
			{
				3,
				9
			},
			{
				4,
				7
			},
			{
				4,
				6
			},
			{
				2,
				9
			},
			{
				2,
				10
			},
			{
				2,
				1
			},
			{
				2,
				4
			},
			{
				3,
				2
			},
			{
				2,
				5
			},
			{
				2,
				7
			},
			{
				4,
				4
			},
			{
				2,
				2
			},
			{
				4,
				2
			},
			{
				2,
				6
			},
			{
				4,
				1
			},
			{
				5,
				1
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				5,
				17
			},
			{
				4,
				17
			},
			{
				4,
				18
			},
			{
				4,
				19
			},
			{
				3,
				17
			},
			{
				3,
				18
			},
			{
				3,
				19
			},
			{
				2,
				17
			},
			{
				2,
				18
			},
			{
				2,
				19
			},
			{
				1,
				19
			},
			{
				2,
				20
			},
			{
				4,
				20
			},
			{
				1,
				20
			},
			{
				5,
				19
			},
			{
				1,
				18
			},
			{
				0,
				2
			},
			{
				0,
				3
			},
			{
				0,
				4
			},
			{
				0,
				5
			},
			{
				0,
				6
			},
			{
				0,
				7
			},
			{
				0,
				8
			},
			{
				0,
				9
			},
			{
				0,
				10
			},
			{
				0,
				11
			},
			{
				0,
				12
			},
			{
				0,
				13
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				1,
				17
			},
			{
				0,
				15
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				4,
				0
			},
			{
				4,
				11
			},
			{
				5,
				0
			},
			{
				255,
				255
			},
			{
				5,
				2
			},
			{
				5,
				9
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				3,
				10
			},
			{
				1,
				12
			},
			{
				4,
				8
			},
			{
				1,
				11
			},
			{
				4,
				9
			},
			{
				4,
				10
			},
			{
				0,
				0
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				255,
				255
			},
			{
				2,
				11
			},
			{
				2,
				13
			},
			{
				2,
				12
			},
			{
				3,
				11
			}
		};

		/// <summary>
		/// A 6×21 grid of labels read as keyStr[row, col] by ProgStep.Name, so a stored row above 5
		/// or column above 20 throws IndexOutOfRangeException there. The last row and several
		/// trailing cells hold empty strings.
		/// </summary>
		public static readonly string[,] keyStr = new string[,]
		{
			{
				"ESC",
				"",
				"~",
				"1!",
				"2@",
				"3#",
				"4$",
				"5%",
				"6^",
				"7&",
				"8*",
				"9(",
				"0)",
				"-_",
				"=+",
				"|",
				"BACKSPACE",
				"",
				"",
				"",
				""
			},
			{
				"TAB",
				"\u22d8-KEY",
				"Q",
				"W",
				"E",
				"R",
				"T",
				"Y",
				"U",
				"I",
				"O",
				"P",
				"[{",
				"]}",
				"\\",
				"DEL",
				"Q2(Ctrl+O)",
				"WIN LOCK",
				"WASD",
				"W3(SHIFT+O)",
				""
			},
			{
				"CAPSLOCK",
				"Q3(Ctrl+F)",
				"A",
				"S",
				"D",
				"F",
				"G",
				"H",
				"J",
				"K",
				"L",
				";:",
				"\"'",
				"ENTER",
				"",
				"S4(start+0)",
				"S5(start+1)",
				"S6(start+2)",
				"S7(start+3)",
				"",
				""
			},
			{
				"SHIFT",
				"其他右",
				"Z",
				"X",
				"C",
				"V",
				"B",
				"N",
				"M",
				",<",
				".>",
				"/?",
				"UPARROW",
				"SHIFT",
				"S0(F1)",
				"S1(F2)",
				"S2(F3)",
				"S3(F4)",
				"",
				"",
				""
			},
			{
				"CTRL",
				"其他右",
				"WIN",
				"ALT",
				"",
				"SPACE",
				"ALT",
				"其他下",
				"其他下",
				"CTRL",
				"LTARROW",
				"DNARROW",
				"RTARROW",
				"F7(MUTE)",
				"F8(VOL-)",
				"F9(VOL+)",
				"F10(VOL 0%)",
				"F11(VOL 100%)",
				"",
				"",
				""
			},
			{
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				""
			}
		};

		/// <summary>
		/// ProgStep.Name indexes these 11 labels with a step's mouseButton byte, so values 0 to 10
		/// are valid and any larger value throws IndexOutOfRangeException.
		/// </summary>
		public static readonly string[] mouseStr = new string[]
		{
			"",
			"滚轮↑↑↑",
			"滚轮↓↓↓",
			"",
			"鼠标↑↑↑",
			"鼠标↓↓↓",
			"鼠标←←←",
			"鼠标→→→",
			"左键(去抖)",
			"右键(去抖)",
			""
		};

		/// <summary>
		/// These six indices are public static but not readonly, so any code can reassign them at
		/// run time; their initial values run consecutively from 5 to 10.
		/// </summary>
		public static byte WHEEL_UP_INDEX = 5;

		public static byte WHEEL_DOWN_INDEX = 6;

		public static byte MOUSE_UP_INDEX = 7;

		public static byte MOUSE_DOWN_INDEX = 8;

		public static byte MOUSE_LEFT_INDEX = 9;

		public static byte MOUSE_RIGHT_INDEX = 10;

		/// <summary>
		/// This leaves row and col untouched unless both tests pass, so callers must set them
		/// beforehand. For example, vkCode 0x10D (269) has low byte 13 and bits 8–11 equal to 1, so
		/// the pair becomes (4, 20); vkCode 13 alone has those bits at 0 and changes nothing.
		/// </summary>
		public static void EnterDetected(int vkCode, ref byte row, ref byte col)
		{
			if ((vkCode & 255) == 13 && (vkCode & 3840) == 256)
			{
				row = 4;
				col = 20;
			}
		}

		/// <summary>
		/// This is true only when neither value is the 255 marker, the row is at least 1 and the
		/// column is at most 13. For example, (2, 13) passes, while (0, 5) and (2, 14) fail. The
		/// row has no upper bound beyond excluding 255.
		/// </summary>
		public static bool IsPhyKey(byte appRow, byte appCol)
		{
			return appCol != byte.MaxValue && appRow != byte.MaxValue && appRow >= 1 && appCol <= Convert.ToByte(13);
		}
	}
	[Serializable]
	public class ModKey
	{
		public byte type;

		public byte keyCol;

		public byte keyRow;

		public byte mouseButton;

		public ushort mouseX;

		public ushort mouseY;

		public byte mouseWheel;

		public byte mode;

		public ushort interval;

		/// <summary>
		/// Every field is a value type, so the copy shares no state with the source.
		/// </summary>
		public ModKey Clone()
		{
			return new ModKey
			{
				type = this.type,
				keyCol = this.keyCol,
				keyRow = this.keyRow,
				mouseButton = this.mouseButton,
				mouseX = this.mouseX,
				mouseY = this.mouseY,
				mouseWheel = this.mouseWheel,
				mode = this.mode,
				interval = this.interval
			};
		}
	}
	[Serializable]
	public class ProgKey
	{
		/// <summary>
		/// No code here checks this limit against step or the array lengths.
		/// </summary>
		public const int MAX_PROG_STEP = 800;

		public ushort step;

		public byte isRoll;

		public ushort rollDelay;

		public uint[] interval;

		public byte[] type;

		public byte[] keyCol;

		public byte[] keyRow;

		public byte[] mouseButton;

		public byte[] status;

		public int upCnt;

		public int downCnt;

		/// <summary>
		/// This allocates six parallel arrays of length step, so the same index describes one
		/// action across all of them. The step field itself is not assigned here.
		/// </summary>
		public ProgKey(ushort step)
		{
			this.interval = new uint[(int)step];
			this.type = new byte[(int)step];
			this.keyCol = new byte[(int)step];
			this.keyRow = new byte[(int)step];
			this.mouseButton = new byte[(int)step];
			this.status = new byte[(int)step];
		}

		/// <summary>
		/// This leaves every array null; Clone uses it and fills only what the source has.
		/// </summary>
		public ProgKey()
		{
		}

		public ProgKey Clone()
		{
			ProgKey progKey = new ProgKey();
			progKey.step = this.step;
			progKey.isRoll = this.isRoll;
			progKey.rollDelay = this.rollDelay;
			progKey.upCnt = this.upCnt;
			progKey.downCnt = this.downCnt;
			// With step == 0 the clone keeps null arrays even if the source has allocated ones.
			if (this.step > 0)
			{
				// Array.Clone copies the elements, and because these are value-type arrays the
				// clone's arrays are independent. Their lengths follow the source arrays, not the
				// step value.
				progKey.interval = (uint[])this.interval.Clone();
				progKey.type = (byte[])this.type.Clone();
				progKey.keyCol = (byte[])this.keyCol.Clone();
				progKey.keyRow = (byte[])this.keyRow.Clone();
				progKey.mouseButton = (byte[])this.mouseButton.Clone();
				progKey.status = (byte[])this.status.Clone();
			}
			return progKey;
		}
	}
	[Serializable]
	public class MediaKey
	{
		public byte index;

		public byte data;

		public byte is_up_clear;

		/// <summary>
		/// All three fields are bytes, so the copy is fully independent.
		/// </summary>
		public MediaKey Clone()
		{
			return new MediaKey
			{
				index = this.index,
				data = this.data,
				is_up_clear = this.is_up_clear
			};
		}
	}
	/// <summary>
	/// Nothing here creates mod, prog or media, so they stay null until assigned; readers must
	/// check them before use.
	/// </summary>
	[Serializable]
	public class Key
	{
		public byte mode;

		public byte locked;

		public ModKey mod;

		public ProgKey prog;

		public MediaKey media;
	}
	[Serializable]
	public class FullKeyProg
	{
		public uint allStep;

		/// <summary>
		/// The grid is fixed at 5 rows by 14 columns, and indexing outside [0..4, 0..13] throws.
		/// </summary>
		public Key[,] key = new Key[5, 14];

		/// <summary>
		/// This fills every cell with a fresh Key so that lookups never return a null Key, although
		/// each Key's sub-objects are still null.
		/// </summary>
		public FullKeyProg()
		{
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 14; j++)
				{
					this.key[i, j] = new Key();
				}
			}
		}
	}

	public class ProgStep : System.ComponentModel.INotifyPropertyChanged
	{
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		private int curStep = 0;

		private int step = 0;

		private ProgKey pk = null;

		/// <summary>
		/// curStep is the zero-based index into pk's arrays, while Step shows it one-based; for
		/// example, curstep 0 is shown as Step 1.
		/// </summary>
		public ProgStep(ProgKey pk, int curstep)
		{
			this.pk = pk;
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

		/// <summary>
		/// A type of 0 reads the label from keyStr using the stored row and column, and a type of 1
		/// reads it from mouseStr using mouseButton. Any other type throws a plain Exception, so a
		/// binding that reads Name fails on unknown step types.
		/// </summary>
		public string Name
		{
			get
			{
				if (this.pk.type[this.curStep] == 0)
				{
					return KeyList.keyStr[(int)this.pk.keyRow[this.curStep], (int)this.pk.keyCol[this.curStep]];
				}
				else if (this.pk.type[this.curStep] == 1)
				{
					return KeyList.mouseStr[(int)this.pk.mouseButton[this.curStep]];
				}
				else
				{
					throw new Exception("解析按键列表失败");
				}
			}
		}

		/// <summary>
		/// Only a status of 1 gives the first label; 0 and every other value give the second.
		/// </summary>
		public string Status
		{
			get
			{
				if (this.pk.status[this.curStep] == 1)
				{
					return "按下";
				}
				else
				{
					return "抬起";
				}
			}
		}

		/// <summary>
		/// The getter returns the stored uint as decimal text. The setter parses with
		/// Convert.ToUInt16, so text above 65535 throws OverflowException and non-numeric text
		/// throws FormatException before the array is changed, while null stores 0. For example,
		/// "250" stores 250 and then raises Interval.
		/// </summary>
		public string Interval
		{
			get
			{
				return this.pk.interval[this.curStep].ToString();
			}
			set
			{
				this.pk.interval[this.curStep] = Convert.ToUInt16(value);
				this.OnPropertyChanged("Interval");
			}
		}

		/// <summary>
		/// The null check means raising this event with no subscribers does nothing.
		/// </summary>
		internal void OnPropertyChanged(string info)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
		}
	}

	/// <summary>
	/// This declares only the constant RST with value 1 and holds no instance state.
	/// </summary>
	internal class ResetCommand
	{
		public const int RST = 1;
	}
}
