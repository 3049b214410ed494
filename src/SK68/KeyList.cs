namespace RenraDex.Keyboard.SK68
{
    public class KeyList
    {
        /// <summary>
        /// Indexed by Windows virtual-key code 0 to 222; each entry is {row, col} into keyStr. 0xff
        /// in both bytes marks a code with no key on this board, so any lookup must check for it
        /// before indexing keyStr. Codes above 222 fall outside the table and need a bounds check
        /// too.
        /// </summary>
        public static readonly byte[,] VK_TO_INDEX = new byte[,]
        {
            { 0xff, 0xff },// 0      
            { 0xff, 0xff },// 1
            { 0xff, 0xff },// 2
            { 0xff, 0xff },// 3 
            { 0xff, 0xff },// 4
            { 0xff, 0xff },// 5
            { 0xff, 0xff },// 6
            { 0xff, 0xff },// 7
            { 0x01, 0x0d },// 8:Backspace
            { 0x02, 0x00 },// 9:Tab
            { 0xff, 0xff },// 10
            { 0xff, 0xff },// 11
            { 0xff, 0xff },// 12
            { 0x03, 0x0d },// 13:Enter
            { 0xff, 0xff },// 14
            { 0xff, 0xff },// 15
            { 0xff, 0xff },// 16
            { 0xff, 0xff },// 17
            { 0xff, 0xff },// 18
            { 0x00, 0x10 },// 19:Pause
            { 0x03, 0x00 },// 20:Capslock
            { 0xff, 0xff },// 21
            { 0xff, 0xff },// 22
            { 0xff, 0xff },// 23
            { 0xff, 0xff },// 24
            { 0xff, 0xff },// 25
            { 0xff, 0xff },// 26
            { 0x00, 0x00 },// 27:Esc
            { 0xff, 0xff },// 28
            { 0xff, 0xff },// 29
            { 0xff, 0xff },// 30
            { 0xff, 0xff },// 31
            { 0x05, 0x06 },// 32:Space
            { 0x01, 0x10 },// 33:PageUp
            { 0x02, 0x10 },// 34:PageDown
            { 0x02, 0x0f },// 35:End
            { 0x01, 0x0f },// 36:Home
            { 0x05, 0x0e },// 37:ArrowLeft
            { 0x04, 0x0f },// 38:ArrowUp
            { 0x05, 0x10 },// 39:ArrowRight
            { 0x05, 0x0f },// 40:ArrowDown
            { 0xff, 0xff },// 41
            { 0xff, 0xff },// 42
            { 0xff, 0xff },// 43
            { 0x00, 0x0e },// 44:PrintLn
            { 0x01, 0x0e },// 45:Insert
            { 0x02, 0x0e },// 46:Delete
            { 0xff, 0xff },// 47
            { 0x01, 0x0a },// 48:0
            { 0x01, 0x01 },// 49:1
            { 0x01, 0x02 },// 50:2
            { 0x01, 0x03 },// 51:3
            { 0x01, 0x04 },// 52:4
            { 0x01, 0x05 },// 53:5
            { 0x01, 0x06 },// 54:6
            { 0x01, 0x07 },// 55:7
            { 0x01, 0x08 },// 56:8
            { 0x01, 0x09 },// 57:9
            { 0xff, 0xff },// 58
            { 0xff, 0xff },// 59
            { 0xff, 0xff },// 60
            { 0xff, 0xff },// 61
            { 0xff, 0xff },// 62
            { 0xff, 0xff },// 63
            { 0xff, 0xff },// 64
            { 0x03, 0x01 },// 65:A
            { 0x04, 0x06 },// 66:B
            { 0x04, 0x04 },// 67:C
            { 0x03, 0x03 },// 68:D
            { 0x02, 0x03 },// 69:E
            { 0x03, 0x04 },// 70:F
            { 0x03, 0x05 },// 71:G
            { 0x03, 0x06 },// 72:H
            { 0x02, 0x08 },// 73:I
            { 0x03, 0x07 },// 74:J
            { 0x03, 0x08 },// 75:K
            { 0x03, 0x09 },// 76:L
            { 0x04, 0x08 },// 77:M
            { 0x04, 0x07 },// 78:N
            { 0x02, 0x09 },// 79:O
            { 0x02, 0x0a },// 80:P
            { 0x02, 0x01 },// 81:Q
            { 0x02, 0x04 },// 82:R
            { 0x03, 0x02 },// 83:S
            { 0x02, 0x05 },// 84:T
            { 0x02, 0x07 },// 85:U
            { 0x04, 0x05 },// 86:V
            { 0x02, 0x02 },// 87:W
            { 0x04, 0x03 },// 88:X
            { 0x02, 0x06 },// 89:Y
            { 0x04, 0x02 },// 90:Z
            { 0x05, 0x01 },// 91:Win
            { 0xff, 0xff },// 92
            { 0x05, 0x0c },// 93:Menu
            { 0xff, 0xff },// 94
            { 0xff, 0xff },// 95
            { 0x05, 0x11 },// 96:Numpad0
            { 0x04, 0x11 },// 97:Numpad1
            { 0x04, 0x12 },// 98:Numpad2
            { 0x04, 0x13 },// 99:Numpad3
            { 0x03, 0x11 },// 100:Numpad4,
            { 0x03, 0x12 },// 101:Numpad5
            { 0x03, 0x13 },// 102:Numpad6
            { 0x02, 0x11 },// 103:Numpad7
            { 0x02, 0x12 },// 104:Numpad8
            { 0x02, 0x13 },// 105:Numpad9
            { 0x01, 0x13 },// 106:Multiply
            { 0x02, 0x14 },// 107:Add
            { 0x04, 0x11 },// 108:Numpad Enter
            { 0x01, 0x14 },// 109:Subtract
            { 0x05, 0x13 },// 110:Decimal
            { 0x01, 0x12 },// 111:Divide
            { 0x00, 0x02 },// 112:F1
            { 0x00, 0x03 },// 113:F2
            { 0x00, 0x04 },// 114:F3
            { 0x00, 0x05 },// 115:F4
            { 0x00, 0x06 },// 116:F5
            { 0x00, 0x07 },// 117:F6
            { 0x00, 0x08 },// 118:F7
            { 0x00, 0x09 },// 119:F8
            { 0x00, 0x0a },// 120:F9
            { 0x00, 0x0b },// 121:F10
            { 0x00, 0x0c },// 122:F11
            { 0x00, 0x0d },// 123:F12
            { 0xff, 0xff }, // 124
            { 0xff, 0xff }, // 125
            { 0xff, 0xff }, // 126
            { 0xff, 0xff }, // 127
            { 0xff, 0xff }, // 128
            { 0xff, 0xff }, // 129
            { 0xff, 0xff }, // 130
            { 0xff, 0xff }, // 131
            { 0xff, 0xff }, // 132
            { 0xff, 0xff }, // 133
            { 0xff, 0xff }, // 134
            { 0xff, 0xff }, // 135
            { 0xff, 0xff }, // 136
            { 0xff, 0xff }, // 137
            { 0xff, 0xff }, // 138
            { 0xff, 0xff }, // 139
            { 0xff, 0xff }, // 140
            { 0xff, 0xff }, // 141
            { 0xff, 0xff }, // 142
            { 0xff, 0xff }, // 143
            { 0x01, 0x11 },// 144:NumLock
            { 0x00, 0x0f },// 145:ScrollLock
            { 0xff, 0xff },// 146
            { 0xff, 0xff },// 147
            { 0xff, 0xff },// 148
            { 0xff, 0xff },// 149
            { 0xff, 0xff },// 150
            { 0xff, 0xff },// 151
            { 0xff, 0xff },// 152
            { 0xff, 0xff },// 153
            { 0xff, 0xff },// 154
            { 0xff, 0xff },// 155
            { 0xff, 0xff },// 156
            { 0xff, 0xff },// 157
            { 0xff, 0xff },// 158
            { 0xff, 0xff },// 159
            { 0x04, 0x00 },// 160:LShift
            { 0x04, 0x0d },// 161:RShift
            { 0x05, 0x00 },// 162:LCtrl
            { 0x05, 0x0d },// 163:RCtrl
            { 0x05, 0x02 },// 164:LAlt
            { 0x05, 0x0a },// 165:RAlt
            { 0xff, 0xff },// 166 BrowserBack
            { 0xff, 0xff },// 167 BrowserForward
            { 0xff, 0xff }, // 168 BrowserRefresh
            { 0xff, 0xff }, // 169 BrowserStop
            { 0xff, 0xff }, // 170 BrowserSearch
            { 0xff, 0xff }, // 171 Favorites
            { 0xff, 0xff }, // 172 Home
            { 0xff, 0xff }, // 173 Mute
            { 0xff, 0xff }, // 174 Vol-
            { 0xff, 0xff }, // 175 Vol+
            { 0xff, 0xff }, // 176 Next Track
            { 0xff, 0xff }, // 177 Prev Track
            { 0xff, 0xff }, // 178 Stop
            { 0xff, 0xff }, // 179 Play/Pause
            { 0xff, 0xff }, // 180 Mail
            { 0xff, 0xff }, // 181 Media Select
            { 0xff, 0xff }, // 182 Computer
            { 0xff, 0xff }, // 183 Calculator
            { 0xff, 0xff }, // 184
            { 0xff, 0xff }, // 185
            { 0x03, 0x0a }, // 186:;
            { 0x01, 0x0c }, // 187:=
            { 0x04, 0x09 }, // 188:,
            { 0x01, 0x0b }, // 189:-
            { 0x04, 0x0a }, // 190:.
            { 0x04, 0x0b }, // 191:/
            { 0x01, 0x00 }, // 192:`
            { 0xff, 0xff }, // 193
            { 0xff, 0xff }, // 194
            { 0xff, 0xff }, // 195
            { 0xff, 0xff }, // 196
            { 0xff, 0xff }, // 197
            { 0xff, 0xff }, // 198
            { 0xff, 0xff }, // 199
            { 0xff, 0xff }, // 200
            { 0xff, 0xff }, // 201
            { 0xff, 0xff }, // 202
            { 0xff, 0xff }, // 203
            { 0xff, 0xff }, // 204
            { 0xff, 0xff }, // 205
            { 0xff, 0xff }, // 206
            { 0xff, 0xff }, // 207
            { 0xff, 0xff }, // 208
            { 0xff, 0xff }, // 209
            { 0xff, 0xff }, // 210
            { 0xff, 0xff }, // 211
            { 0xff, 0xff }, // 212
            { 0xff, 0xff }, // 213
            { 0xff, 0xff }, // 214
            { 0xff, 0xff }, // 215
            { 0xff, 0xff }, // 216
            { 0xff, 0xff }, // 217
            { 0xff, 0xff }, // 218
            { 0x02, 0x0b }, // 219:[
            { 0x02, 0x0d }, // 220:\
            { 0x02, 0x0c }, // 221:]
            { 0x03, 0x0b }, // 222:'
        };

        //按键名称列表
        public static readonly string[,] keyStr = new string[,]
        {
            { "ESC","®","F1","F2","F3","F4","F5","F6","F7","F8","F9","F10","F11","F12","PgDn","Scr","Com","Pup","","","" },
            { "`","!\n1","@\n2","#\n3","$\n4","%\n5","^\n6","&\n7","*\n8","(\n9",")\n0","_\n-","+\n=","纯\nBack","Ins","Home","Num","NumL","Num/","","" },
            { "Tab","Q","W","E","R","T","Y","U","I","O","P","{\n[","}\n]","|\n\\","Del","End","","Num7","Num8","Num9","" },
            { "Caps","A","S","D","F","G","H","J","K","L",":\n;","\"\n'","","Math\nEnter","","","","Num4","Num5","Num6","" },
            { "Shift","","Z","X","C","V","B","N","M","<\n,",">\n.","?\n/","","Shift","","↑","","Num1","Num2","Num3","" },
            { "CTRL","Win","Alt","","","","Space","","","","Alt","Fn","Menu","Ctrl","←","↓","→","Num0","","爪","" }
        };

        //鼠标按键名称列表
        public static readonly string[] mouseStr = new string[]
        {
            "", "鼠标左键", "鼠标右键", "", "鼠标中键", "滚轮上", "滚轮下", "鼠标向上", "鼠标向下", "鼠标向左", "鼠标向右"
        };

        /// <summary>
        /// These are indexes into mouseStr, so they must stay in step with its order; for example
        /// mouseStr[5] is the wheel-up label.
        /// </summary>
        public static byte WHEEL_UP_INDEX = 5;
        public static byte WHEEL_DOWN_INDEX = 6;
        public static byte MOUSE_UP_INDEX = 7;
        public static byte MOUSE_DOWN_INDEX = 8;
        public static byte MOUSE_LEFT_INDEX = 9;
        public static byte MOUSE_RIGHT_INDEX = 10;

        /// <summary>
        /// Leaves row and col untouched unless the code is Enter carrying 0x0100 in bits 8 to 11,
        /// which moves it to row 4, col 0x14. For example 0x010d becomes (4, 0x14), while a plain
        /// 0x0d keeps the table's (3, 0x0d).
        /// </summary>
        public static void EnterDetected(int vkCode, ref byte row, ref byte col)
        {
            // The low byte selects the Enter key code and the 0x0f00 bits act as a flag on it, so
            // the caller must pass the code with those upper bits still set.
            if ((vkCode & 0xff) == 0x0d && (vkCode & 0x0f00) == 0x0100)
            {
                row = 0x04; col = 0x14;
            }
        }

        /// <summary>
        /// A position counts as physical only when both bytes are set and the column is at most
        /// 0x10, which keeps it inside the 17 columns of FullKeyProg.key. Numpad positions from
        /// column 0x11 upward return false.
        /// </summary>
        public static bool IsPhyKey(byte appRow, byte appCol)
        {
            if (appCol != 0xff && appRow != 0xff)
            {
                // appRow >= 0 is always true for a byte, so only the column limit filters here;
                // rows are not checked against the six-row grid.
                if (appRow >= 0x00 && appCol <= 0x10)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
