using System;
using System.Runtime.CompilerServices;
using System;

namespace RenraDex.Keyboard.Pro64
{
	/// <summary>
	/// Static lookup tables that translate Windows virtual-key codes to keyboard grid positions,
	/// and grid positions or mouse indexes to display labels.
	/// </summary>
	public class KeyList
	{
		//虚拟键码 -> {行,列}，255表示没有对应的按键
		public static readonly byte[,] VK_TO_INDEX = new byte[,]
		{
			{255,255}, //0x00
			{255,255}, //0x01
			{255,255}, //0x02
			{255,255}, //0x03
			{255,255}, //0x04
			{255,255}, //0x05
			{255,255}, //0x06
			{255,255}, //0x07
			//0x08
			{1,13}, //0x08 VK_BACK
			{2,0}, //0x09 VK_TAB
			{255,255}, //0x0A
			{255,255}, //0x0B
			{255,255}, //0x0C
			{3,13}, //0x0D VK_RETURN
			{255,255}, //0x0E
			{255,255}, //0x0F
			//0x10
			{255,255}, //0x10 VK_SHIFT
			{255,255}, //0x11 VK_CONTROL
			{255,255}, //0x12 VK_MENU
			{0,16}, //0x13 VK_PAUSE
			{3,0}, //0x14 VK_CAPITAL
			{255,255}, //0x15
			{255,255}, //0x16
			{255,255}, //0x17
			//0x18
			{255,255}, //0x18
			{255,255}, //0x19
			{255,255}, //0x1A
			{1,0}, //0x1B VK_ESCAPE
			{255,255}, //0x1C
			{255,255}, //0x1D
			{255,255}, //0x1E
			{255,255}, //0x1F
			//0x20
			{5,5}, //0x20 VK_SPACE
			{1,16}, //0x21 VK_PRIOR
			{2,16}, //0x22 VK_NEXT
			{2,15}, //0x23 VK_END
			{1,15}, //0x24 VK_HOME
			{5,11}, //0x25 VK_LEFT
			{4,12}, //0x26 VK_UP
			{5,13}, //0x27 VK_RIGHT
			{5,12}, //0x28 VK_DOWN
			{255,255}, //0x29
			{255,255}, //0x2A
			{255,255}, //0x2B
			{0,14}, //0x2C VK_SNAPSHOT
			{1,14}, //0x2D VK_INSERT
			{4,13}, //0x2E VK_DELETE
			{255,255}, //0x2F
			//0x30
			{1,10}, //number 0
			{1,1}, //number 1
			{1,2}, //number 2
			{1,3}, //number 3
			{1,4}, //number 4
			{1,5}, //number 5
			{1,6}, //number 6
			{1,7}, //number 7
			{1,8}, //number 8
			{1,9}, //number 9
			{255,255}, //0x3A
			{255,255}, //0x3B
			{255,255}, //0x3C
			{255,255}, //0x3D
			{255,255}, //0x3E
			{255,255}, //0x3F
			//0x40
			{255,255}, //0x40
			{3,1}, //A
			{4,5}, //B
			{4,3}, //C
			{3,3}, //D
			{2,3}, //E
			{3,4}, //F
			{3,5}, //G
			{3,6}, //H
			{2,8}, //I
			{3,7}, //J
			{3,8}, //K
			{3,9}, //L
			{4,7}, //M
			{4,6}, //N
			{2,9}, //O
			//0x50
			{2,10}, //P
			{2,1}, //Q
			{2,4}, //R
			{3,2}, //S
			{2,5}, //T
			{2,7}, //U
			{4,4}, //V
			{2,2}, //W
			{4,2}, //X
			{2,6}, //Y
			{4,1}, //Z
			{5,1}, //0x5B VK_LWIN
			{255,255}, //0x5C
			{255,255}, //0x5D
			{255,255}, //0x5E
			{255,255}, //0x5F
			//0x60
			{5,17}, //0x60 VK_NUMPAD0
			{4,17}, //0x61 VK_NUMPAD1
			{4,18}, //0x62 VK_NUMPAD2
			{4,19}, //0x63 VK_NUMPAD3
			{3,17}, //0x64 VK_NUMPAD4
			{3,18}, //0x65 VK_NUMPAD5
			{3,19}, //0x66 VK_NUMPAD6
			{2,17}, //0x67 VK_NUMPAD7
			{2,18}, //0x68 VK_NUMPAD8
			{2,19}, //0x69 VK_NUMPAD9
			{1,19}, //0x6A VK_MULTIPLY
			{2,20}, //0x6B VK_ADD
			{4,20}, //0x6C VK_SEPARATOR
			{1,20}, //0x6D VK_SUBTRACT
			{5,19}, //0x6E VK_DECIMAL
			{1,18}, //0x6F VK_DIVIDE
			//0x70  F1-F12
			{0,2}, //0x70 VK_F1
			{0,3}, //0x71
			{0,4}, //0x72
			{0,5}, //0x73
			{0,6}, //0x74
			{0,7}, //0x75
			{0,8}, //0x76
			{0,9}, //0x77
			{0,10}, //0x78
			{0,11}, //0x79
			{0,12}, //0x7A
			{0,13}, //0x7B VK_F12
			//0x7C
			{255,255}, //0x7C VK_F13
			{255,255}, //0x7D
			{255,255}, //0x7E
			{255,255}, //0x7F
			//0x80
			{255,255}, //0x80
			{255,255}, //0x81
			{255,255}, //0x82
			{255,255}, //0x83
			{255,255}, //0x84
			{255,255}, //0x85
			{255,255}, //0x86
			{255,255}, //0x87
			{255,255}, //0x88
			{255,255}, //0x89
			{255,255}, //0x8A
			{255,255}, //0x8B
			{255,255}, //0x8C
			{255,255}, //0x8D
			{255,255}, //0x8E
			{255,255}, //0x8F
			//0x90
			{1,17}, //0x90 VK_NUMLOCK
			{0,15}, //0x91 VK_SCROLL
			{255,255}, //0x92
			{255,255}, //0x93
			{255,255}, //0x94
			{255,255}, //0x95
			{255,255}, //0x96
			{255,255}, //0x97
			{255,255}, //0x98
			{255,255}, //0x99
			{255,255}, //0x9A
			{255,255}, //0x9B
			{255,255}, //0x9C
			{255,255}, //0x9D
			{255,255}, //0x9E
			{255,255}, //0x9F
			//0xA0
			{4,0}, //0xA0 VK_LSHIFT
			{4,11}, //0xA1 VK_RSHIFT
			{5,0}, //0xA2 VK_LCONTROL
			{255,255}, //0xA3 VK_RCONTROL
			{5,2}, //0xA4 VK_LMENU
			{5,9}, //0xA5 VK_RMENU
			{255,255}, //0xA6
			{255,255}, //0xA7
			//0xA8
			{255,255}, //0xA8
			{255,255}, //0xA9 VK_BROWSER_SEARCH
			{255,255}, //0xAA VK_BROWSER_FAVORITES
			{255,255}, //0xAB VK_BROWSER_HOME
			{255,255}, //0xAC
			{255,255}, //0xAD VK_VOLUME_MUTE
			{255,255}, //0xAE VK_VOLUME_DOWN
			{255,255}, //0xAF VK_VOLUME_UP
			//0xB0-0xB7
			{255,255}, //0xB0 VK_MEDIA_NEXT_TRACK
			{255,255}, //0xB1 VK_MEDIA_PREV_TRACK
			{255,255}, //0xB2 VK_MEDIA_STOP
			{255,255}, //0xB3 VK_MEDIA_PLAY_PAUSE
			{255,255}, //0xB4 VK_LAUNCH_MAIL
			{255,255}, //0xB5 VK_LAUNCH_MEDIA_SELECT
			{255,255}, //0xB6 VK_LAUNCH_APP1
			{255,255}, //0xB7 VK_LAUNCH_APP2
			//0xB8
			{255,255}, //0xB8
			{255,255}, //0xB9
			{3,10}, //0xBA VK_OEM_1
			{1,12}, //0xBB VK_OEM_PLUS
			{4,8}, //0xBC VK_OEM_COMMA
			{1,11}, //0xBD VK_OEM_MINUS
			{4,9}, //0xBE VK_OEM_PERIOD
			{4,10}, //0xBF VK_OEM_2
			//0xC0
			{0,0}, //0xC0 VK_OEM_3
			{255,255}, //0xC1
			{255,255}, //0xC2
			{255,255}, //0xC3
			{255,255}, //0xC4
			{255,255}, //0xC5
			{255,255}, //0xC6
			{255,255}, //0xC7
			{255,255}, //0xC8
			{255,255}, //0xC9
			{255,255}, //0xCA
			{255,255}, //0xCB
			{255,255}, //0xCC
			{255,255}, //0xCD
			{255,255}, //0xCE
			{255,255}, //0xCF
			//0xD0
			{255,255}, //0xD0
			{255,255}, //0xD1
			{255,255}, //0xD2
			{255,255}, //0xD3
			{255,255}, //0xD4
			{255,255}, //0xD5
			{255,255}, //0xD6
			{255,255}, //0xD7
			{255,255}, //0xD8
			{255,255}, //0xD9
			{255,255}, //0xDA
			{2,11}, //0xDB VK_OEM_4
			{2,13}, //0xDC VK_OEM_5
			{2,12}, //0xDD VK_OEM_6
			{3,11}, //0xDE VK_OEM_7
		};
		/// <summary>
		/// Label for each grid position as [row, col]; VK_TO_INDEX rows go up to 5 and columns up
		/// to 20, so every mapped key lands inside this 6 x 21 table. An empty string means the
		/// position shows no label.
		/// </summary>
		public static readonly string[,] keyStr = new string[,] {
			{"","","","","","","","","","","","","","",
			"","","","",
			"","",""},
			{"`","1","2","3","4","5","6","7","8","9","0","-","=","←","Enter",
			"Esc","","","","",""},
			{"Tab","Q","W","E","R", "T", "Y", "U", "I", "O", "P", "[", "]", "\\",
			"","","","","","",""},
			{"Caps","A","S","D","F","G","H","J","K","L",";","'",
			"","Enter","","","","",
			"","RShift",""},
			{"Shift","Z","X","C","V","B","N","M",",",".","/","Shift",
			"","","","■ ",
			"▲","","","",""},
			{"Ctrl","Win","Alt","","","Space","","","","Alt","Fn","Ctrl","は","←",
			"→","↑","↓","",
			"","",""}
		};

		//Mouse Action Str
		public static readonly string[] mouseStr = new string[] {"","Mouse Left","Mouse Right","","Mouse Middle","Mouse Wheel Up",
			"Mouse Wheel Down","Mouse Cursor Up","Mouse Cursor Down","Mouse Cursor Left","Mouse Cursor Right"
		};

		/// <summary>
		/// Indexes into mouseStr; they must stay in step with its order, e.g. index 5 is "Mouse
		/// Wheel Up".
		/// </summary>
		public static byte WHEEL_UP_INDEX = 5;
		public static byte WHEEL_DOWN_INDEX = 6;
		public static byte MOUSE_UP_INDEX = 7;
		public static byte MOUSE_DOWN_INDEX = 8;
		public static byte MOUSE_LEFT_INDEX = 9;
		public static byte MOUSE_RIGHT_INDEX = 10;

		/// <summary>
		/// Moves a Return key whose bits 8-11 equal 1 to row 4, col 20, the position VK_TO_INDEX
		/// gives VK_SEPARATOR. For example 0x010D becomes {4,20}, while a plain 0x0D keeps the
		/// {3,13} lookup. Any other code leaves row and col unchanged.
		/// </summary>
		public static void EnterDetected(int vkCode, ref byte row, ref byte col)
		{
			// Low byte 13 is VK_RETURN; the second check reads only bits 8-11.
			if ((((vkCode >> 0) & 0xff) == 13) &&(((vkCode >> 8) & 0x0f) == 0x01)) { row = 4; col = 20; }
		}
		/// <summary>
		/// True only for a mapped position with row 1 or above and column 13 or below. Row 0
		/// (function row) and columns 14 and up (navigation and numpad) are never physical keys
		/// here, so every accepted position fits the 5 x 14 FullKeyProg grid once the row is
		/// shifted down by one.
		/// </summary>
		public static bool IsPhyKey(byte appRow, byte appCol)
		{
			// 255 is the "no key" value in VK_TO_INDEX, so either half being 255 rejects the
			// position.
			if (appCol != 255 && appRow != 255)
			{
				if ((appRow >= 1) && (appCol <= 13))
					return true;
				else
					return false;
			}
			else return false;
		}
	}
}
