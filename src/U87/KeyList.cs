using System;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// Static lookup tables for a six-row keyboard grid. A row or column of 255 in any table here
    /// means the key has no position.
    /// </summary>
    public class KeyList
    {
        // 按键和index对应表
        /// <summary>
        /// 按键列表，将VK_CODE转为按键在板子上位置定位XY（行列），255表示没有对应的按键
        /// </summary>
        public static readonly byte[,] VK_TO_INDEX = new byte[,] {
		    /*0x00*/{255,255}, 
		    /*0x01*/{255,255}, 
		    /*0x02*/{255,255}, 
		    /*0x03*/{255,255},
		    /*0x04*/{255,255}, 
		    /*0x05*/{255,255}, 
		    /*0x06*/{255,255}, 
		    /*0x07*/{255,255}, 
		    /*0x08*/{1,13}, 
		    /*0x09*/{2,0}, 
		    /*0x0A*/{255,255},
		    /*0x0B*/{255,255}, 
		    /*0x0C*/{255,255}, 
		    /*0x0D*/{3,13},												//enter
		    /*0x0E*/{255,255}, 
		    /*0x0F*/{255,255}, 
		    /*0x10*/{255,255}, // shift					                   0x10	VK_SHIFT
		    /*0x11*/{255,255}, // ctrl					                   0x11	VK_CONTROL
		    /*0x12*/{255,255}, 
		    /*0x13*/{0,16},    // pause
		    /*0x14*/{3,0},     // caps lock
		    /*0x15*/{255,255}, 
		    /*0x16*/{255,255},
		    /*0x17*/{255,255}, 
		    /*0x18*/{255,255}, 
		    /*0x19*/{255,255}, 
		    /*0x1A*/{255,255}, 
		    /*0x1B*/{0,0},     // esc
		    /*0x1C*/{255,255}, 
		    /*0x1D*/{255,255}, 
		    /*0x1E*/{255,255}, 
            /*0x1F*/{255,255},
		    /*0x20*/{5,6},  //space
		    /*0x21*/{1,16}, //page-up
		    /*0x22*/{2,16}, // page-down
		    /*0x23*/{2,15}, //end
		    /*0x24*/{1,15}, //home
		    /*0x25*/{5,14}, //-left
		    /*0x26*/{4,15}, //6up
		    /*0x27*/{5,16}, //right
		    /*0x28*/{5,15}, //down
		    /*0x29*/{255,255}, /*select*/
		    /*0x2A*/{255,255}, /*Print*/
		    /*0x2B*/{ 255,255 }, /*Execute*/
		    /*0x2C*/{0,14}, /* PRINT SCREEN key for Windows 3.0 and later*/	
		    /*0x2D*/{1,14},												// insert
		    /*0x2E*/{2,14}, 												//del
		    /*0x2F*/{255,255}, 												//help
		    /*0x30*/{1,10}, //0
		    /*0x31*/{1,1},  //1
		    /*0x32*/{1,2},  //2
		    /*0x33*/{1,3},  //3
		    /*0x34*/{1,4},  //4
		    /*0x35*/{1,5},  //5
			/*0x36*/{1,6},  //6
		    /*0x37*/{1,7},  //7
		    /*0x38*/{1,8},  //8
		    /*0x39*/{1,9},  //9
		    /*0x3A*/{255,255}, 
		    /*0x3B*/{255,255}, 
		    /*0x3C*/{255,255}, 
		    /*0x3D*/{255,255}, 
		    /*0x3E*/{255,255}, 
		    /*0x3F*/{255,255}, 
		    /*0x40*/{255,255}, 
		    /*0x41*/{3,1}, //a
		    /*0x42*/{4,6}, //b
		    /*0x43*/{4,4}, //c
		    /*0x44*/{3,3}, //d
		    /*0x45*/{2,3}, //e
		    /*0x46*/{3,4}, //f
		    /*0x47*/{3,5}, //g
		    /*0x48*/{3,6}, //h
		    /*0x49*/{2,8}, //i
		    /*0x4A*/{3,7}, //j
		    /*0x4B*/{3,8}, //k
		    /*0x4C*/{3,9}, //l
		    /*0x4D*/{4,8}, //m
		    /*0x4E*/{4,7}, //n
		    /*0x4F*/{2,9},  //o
		    /*0x50*/{2,10},  //p
		    /*0x51*/{2,1},  //q
		    /*0x52*/{2,4},  //r
		    /*0x53*/{3,2},  //s
		    /*0x54*/{2,5},  //t
		    /*0x55*/{2,7},  //u
			/*0x56*/{4,5},  //v
		    /*0x57*/{2,2},  //w
		    /*0x58*/{4,3},  //x
		    /*0x59*/{2,6},  //y
		    /*0x5A*/{4,2},  //z
			/*0x5B*/{5,1},  /*Left Windows   wing key*/
		    /*0x5C*/{255,255},  /*Right Windows*/
		    /*0x5D*/{5,12}, /*Applications  application key (Natural keyboard)*/
		    /*0x5E*/{255,255}, 
		    /*0x5F*/{255,255}, 
		    /*0x60*/{5, 17},  /*keypad 0*/
            /*0x61*/{4, 17},  /*keypad 1*/
		    /*0x62*/{4, 18},  /*keypad 2*/
			/*0x63*/{4, 19},  /*keypad 3*/ 
		    /*0x64*/{3, 17}, /*keypad 4*/
		    /*0x65*/{3, 18}, /*keypad 5*/
		    /*0x66*/{3, 19}, /*keypad 6*/
		    /*0x67*/{2, 17}, /*keypad 7*/
		    /*0x68*/{2, 18}, /*keypad 8*/
		    /*0x69*/{2, 19}, /*keypad 9*/
		    /*0x6A*/{1, 19}, /*keypad *  */
		    /*0x6B*/{2, 20}, /*keypad +  */
		    /*0x6C*/{4, 17}, 
		    /*0x6D*/{1, 20}, /*keypad - */
		    /*0x6E*/{5, 19}, /*keypad .  */
		    /*0x6F*/{1, 18}, /*keypad / */
            /*0x70*/{0, 2}, /*F1*/
		    /*0x71*/{0, 3}, /*F2*/
		    /*0x72*/{0, 4}, /*F3*/
		    /*0x73*/{0, 5}, /*F4*/
		    /*0x74*/{0, 6}, /*F5*/
		    /*0x75*/{0, 7}, /*F6*/
		    /*0x76*/{0, 8}, /*F7*/
		    /*0x77*/{0, 9}, /*F8*/
		    /*0x78*/{0, 10}, /*F9*/
		    /*0x79*/{0, 11},/*F10*/
		    /*0x7A*/{0, 12},/*F11*/
		    /*0x7B*/{0, 13},/*F12*/
		    /*0x7C*/{255,255}, /*F13*/
		    /*0x7D*/{255,255}, /*F14*/ 
		    /*0x7E*/{255,255}, /*F15*/ 
		    /*0x7F*/{255,255}, /*F16*/ 
		    /*0x80*/{255,255}, /*F17*/ 
		    /*0x81*/{255,255}, /*F18*/ 
		    /*0x82*/{255,255}, /*F19*/ 
		    /*0x83*/{255,255}, /*F20*/ 
		    /*0x84*/{255,255}, /*F21*/ 
		    /*0x85*/{255,255}, /*F22*/ 
		    /*0x86*/{255,255}, /*F23*/ 
		    /*0x87*/{255,255}, /*F24*/              
		    /*0x88*/{255,255}, 
		    /*0x89*/{255,255}, 
		    /*0x8A*/{255,255}, 
		    /*0x8B*/{255,255}, 
		    /*0x8C*/{255,255}, 
		    /*0x8D*/{255,255}, 
		    /*0x8E*/{255,255}, 
		    /*0x8F*/{255,255}, 
		    /*0x90*/{1,17}, /*Num Lock*/
		    /*0x91*/{0,15}, /*scroll lock*/
		    /*0x92*/{255,255}, 
		    /*0x93*/{255,255}, 
		    /*0x94*/{255,255}, 
		    /*0x95*/{255,255}, 
		    /*0x96*/{255,255}, 
		    /*0x97*/{255,255}, 
		    /*0x98*/{255,255}, 
		    /*0x99*/{255,255}, 
		    /*0x9A*/{255,255}, 
		    /*0x9B*/{255,255}, 
		    /*0x9C*/{255,255}, 
		    /*0x9D*/{255,255}, 
		    /*0x9E*/{255,255}, 
		    /*0x9F*/{255,255}, 
		    /*0XA0*/{4,0},  /*LSHIFT key*/
		    /*0XA1*/{4,13},
		    /*0xA2*/{5,0}, /*LEFT CONTROL KEY*/
		    /*0xA3*/{5,13},/*RIGHT CONTROL KEY*/
		    /*0xA4*/{5,2},  /*LEFT MENU KEY*/
		    /*0xA5*/{5,10}, /*RIGHT MENU KEY*/
		    /*0xA6*/{255,255}, 
		    /*0xA7*/{255,255}, 
		    /*0xA8*/{255,255}, 
		    /*0xA9*/{255,255}, 
		    /*0xAA*/{255,255}, 
		    /*0xAB*/{255,255}, 
		    /*0xAC*/{255,255}, 
		    /*0xAD*/{255,255}, 
		    /*0xAE*/{255,255}, 
		    /*0xAF*/{255,255}, 
		    /*0xB0*/{255,255}, 
		    /*0xB1*/{255,255}, 
		    /*0xB2*/{255,255}, 
		    /*0xB3*/{255,255}, 
		    /*0xB4*/{255,255}, 
		    /*0xB5*/{255,255}, 
		    /*0xB6*/{255,255}, 
		    /*0xB7*/{255,255}, 
		    /*0xB8*/{255,255}, 
		    /*0xB9*/{255,255}, 
		    /*0xBA*/{3,10}, // ;:
		    /*0xBB*/{1,12}, // =+
		    /*0xBC*/{4,9},  // ,<
		    /*0xBD*/{1,11}, // -_
		    /*0xBE*/{4,10}, // .>
		    /*0xBF*/{4,11}, // /?
		    /*0xC0*/{1,0},  // `~
		    /*0xC1*/{255,255}, 
		    /*0xC2*/{255,255}, 
		    /*0xC3*/{255,255}, 
		    /*0xC4*/{255,255}, 
		    /*0xC5*/{255,255}, 
		    /*0xC6*/{255,255}, 
		    /*0xC7*/{255,255}, 
		    /*0xC8*/{255,255}, 
		    /*0xC9*/{255,255}, 
		    /*0xCA*/{255,255}, 
		    /*0xCB*/{255,255}, 
		    /*0xCC*/{255,255}, 
		    /*0xCD*/{255,255}, 
		    /*0xCE*/{255,255}, 
		    /*0xCF*/{255,255}, 
		    /*0xD0*/{255,255}, 
		    /*0xD1*/{255,255}, 
		    /*0xD2*/{255,255}, 
		    /*0xD3*/{255,255}, 
		    /*0xD4*/{255,255}, 
		    /*0xD5*/{255,255}, 
		    /*0xD6*/{255,255}, 
		    /*0xD7*/{255,255}, 
		    /*0xD8*/{255,255}, 
		    /*0xD9*/{255,255}, 
		    /*0xDA*/{255,255}, 
		    /*0xDB*/{2,11}, // [{
		    /*0xDC*/{2,13}, //\|
		    /*0xDD*/{2,12}, // ]}
		    /*0xDE*/{3,11},  //单双引号
        };
        /// <summary>
        /// 数字键盘的回车键和主键盘的回车键产生的VK_CODE是相同的，需要进行简单变换
        /// </summary>
        /// <param name="vkCode"> 32位VK数据 </param>
        public static void EnterDetected(int vkCode, ref byte row, ref byte col)
        {
            // Only the low byte holds the virtual-key code, so the test for Enter (0x0D) ignores
            // the higher bits.
            if (((vkCode & 0xFF) == 0x0D))
            {
                // Bits 8-11 set to 0x100 mark the keypad Enter, which shares VK 0x0D with the main
                // Enter. It is moved to row 4, column 20, the "<NEntr>" cell of keyStr. Any other
                // value leaves row and col as the caller passed them.
                if ((vkCode & 0xF00) == 0x100)
                {
                    row = 4;
                    col = 20;
                }
            }
        }
        /// <summary>
        /// 判断是否实体板的键
        /// </summary>
        /// <param name="appRow"> 按键的行</param>
        /// <param name="appCol"> 按键的列</param>
        public static bool IsPhyKey(byte appRow, byte appCol)
        {
            // A key counts as physical only when both coordinates are set and the column is below
            // 17, the width of the default FullKeyProg grid. So keypad columns 17-20 are never
            // physical keys.
            bool ret;
            if ((appCol == 255) || (appRow == 255))
                ret = false;
            else
            {
                // appRow is a byte, so appRow >= 0 always holds and only the column bound decides
                // here.
                if ((appRow >= 0) && (appCol < 17))                    
                    ret = true;
                else
                    ret = false;
            }

            return ret;
        }
        /// <summary>
        /// The body is empty, so both arguments come back unchanged.
        /// </summary>
        public static void AppToPhyIndex(ref byte appRow, ref byte appCol)
        {
        }
        /// <summary>
        /// The body is empty, so both arguments come back unchanged.
        /// </summary>
        public static void PhyToAppIndex(ref byte appRow, ref byte appCol)
        {
        }

        /// <summary>
        /// Labels are indexed [row, column] with the same coordinates as VK_TO_INDEX. Example: VK
        /// 0x41 maps to {3,1}, and keyStr[3,1] is "A". Each row has 21 columns (0-20) so the keypad
        /// cells fit. An empty string marks a grid cell with no key.
        /// </summary>
        public static readonly string[,] keyStr = new string[,] {
				{"<ESC>",    "",  "<F1>", "<F2>", "<F3>", "<F4>", "<F5>", "<F6>", "<F7>", "<F8>", "<F9>", "<F10>", "<F11>", "<F12>",    "<PrtSC>", "<ScrLk>", "<Pause>",  "",       "",      "",      ""       },
				{"`",        "1", "2",    "3",    "4",    "5",    "6",    "7",    "8",    "9",    "0",    "-",     "=",     "<BS>",     "<Ins>",   "<Home>",  "<PageUp>", "<NumLk>", "<N-/>", "<N*>",  "<N->"   },
				{"<TAB>",    "Q", "W",    "E",    "R",    "T",    "Y",    "U",    "I",    "O",    "P",    "[",     "]",     "\\",       "<Del>",   "<End>",   "<PgDn>",   "<N7>",   "<N8>",  "<N9>",  "<N+>"   },
				{"<CAPS>",   "A", "S",    "D",    "F",    "G",    "H",    "J",    "K",    "L",    ";",    "'",     "",      "<ENTER>",  "",        "",        "",         "<N4>",   "<N5>",  "<N6>",  ""       },
				{"<SHIFT>L", "",  "Z",    "X",    "C",    "V",    "B",    "N",    "M",    ",",    ".",    "/",     "",      "<SHIFT>R", "",        "<UP>",    "",         "<N1>",   "<N2>",  "<N3>",  "<NEntr>"},
				{"<CTRL>",   "<WIN>", "<ALT>", "",    "",     "",     "<SPACE>", "",  "",     "",     "<ALT>R", "Fn",  "<APP>", "<CTRL>R",  "<LEFT>",  "<DOWN>",  "<RIGHT>",  "<N0>",   "",      "<N.>",  ""       }
			};
        /// <summary>
        /// Indexed by mouse action code. Index 0 and index 3 are empty. Indices 5-10 match the
        /// WHEEL_ and MOUSE_ constants below, so the order of entries must stay in step with them.
        /// </summary>
        public static readonly string[] mouseStr = new string[] 
        {
            "", "<MB-L>", "<MB-R>", "", "<MB-M>", "<MB-Wup>", "<MB-Wdown>", "<MB-U>", "<MB-D>", "<MB-L>", "<MB-R>"
        };
        /// <summary>
        /// Row 0 holds media functions and row 1 holds buttons that are clicked directly. Empty
        /// cells in row 1 have no action.
        /// </summary>
        public static readonly string[,] mediaStr = new string[,]
        {
				{"<VOL-D>", "<VOL+>", "<MUTE>", "<STOP>", "<PREV>", "<NEXT>", "<PLAY>", "<LOCK>"}, 				// 多媒体键
                {"" , "<Calc>", "<Computer>", "<Home>", "", "", "", ""}							// 直接点到按钮
        };
        /// <summary>
        /// 鼠标UP,DOWN,LEFT,RIGHT,WHEELUP,WHEELDOWN的INDEX表（这6个按键是长按动作的）
        /// </summary>
        public static byte WHEEL_UP_INDEX = 5;
        /// <summary>
        /// These indices point into mouseStr. Changing one means its mouseStr entry has to move as
        /// well.
        /// </summary>
        public static byte WHEEL_DOWN_INDEX = 6;
        public static byte MOUSE_UP_INDEX = 7;
        public static byte MOUSE_DOWN_INDEX = 8;
        public static byte MOUSE_LEFT_INDEX = 9;
        public static byte MOUSE_RIGHT_INDEX = 10;
        /// <summary>
        /// 扫描码
        /// </summary>
        public static uint[] ScanValueList = new uint[] {
				1u,2u,0x40u,0x100u,0x1000u,0x8000000u,0x20u,0x80u,0x40000u,0x800u,0x400u,0x400000u,0x100000u,0x20000u,0x8000u,0x4u,0x10u
		};
    }

    /// <summary>
    /// 模块按键
    /// </summary>
    [Serializable]
    public class ModKey
    {
        /// <summary>
        /// Plain field copy. Every member is a value type, so Clone shares no state with the
        /// source.
        /// </summary>
        public byte type;             // 模块按键的类型
        public byte keyCol;       // 键的列
        public byte keyRow;    // 键的行
        public byte mouseButton;   // 鼠标的按键
        public ushort mouseX;         // 鼠标的X轴移动距离（相对量，不是绝对坐标）
        public ushort mouseY;         // 鼠标的Y轴移动距离 
        public byte mouseWheel;    // 鼠标滚轮滚动格数
        public byte mode;                  // 模块按键的模式
        public ushort interval;        // 按键时间定义：屏蔽延迟时间

        /// <summary>
        /// Returns an independent copy. It must be updated whenever a field is added to ModKey, or
        /// the new field is silently lost in the copy.
        /// </summary>
        public ModKey Clone()
        {
            ModKey key = new ModKey();
            key.type = type;                  // 1
            key.keyCol = keyCol;          // 2
            key.keyRow = keyRow;          // 3
            key.mouseButton = mouseButton; // 4
            key.mouseX = mouseX;               // 5
            key.mouseY = mouseY;               // 6
            key.mouseWheel = mouseWheel;   // 7
            key.mode = mode;                       // 8
            key.interval = interval;                // 9

            return key;
        }
    }

    /// <summary>
    /// 按键程式的数据结构存储
    /// </summary>
    [Serializable]
    public class ProgKey
    {
        /// <summary>
        /// The step arrays are parallel. Index i of interval, type, keyCol, keyRow, mouseButton and
        /// status together describe one macro step, so all of them must keep the same length.
        /// </summary>
        public const int MAX_PROG_STEP = 600; //按键程序单页支持的最大步骤数
        public ushort step;    // 当前大小
        public byte isRoll;    // 是否循环播放动作
        public byte isComboMode;// 是否组合键模式
        public ushort rollDelay;   // 动作播放循环之间间隔的时间

        // 动作
        public uint[] interval;		// 等待一个按键间隔时间     
        public byte[] type;        // 每一步的类型
        public byte[] keyCol; 	// 列
        public byte[] keyRow;		//	行 
        public byte[] mouseButton; // 鼠标的按键
        public byte[] status;      // 每一步的状态

        public int upCnt;      // 按键的弹起计数
        public int downCnt;    // 按键的按下计数

        /// <summary>
        /// Sizes every step array to the given count. A count of 0 gives empty arrays, not null.
        /// </summary>
        public ProgKey(ushort step)
        {
            this.interval = new uint[step];
            this.type = new byte[step];
            this.keyCol = new byte[step];
            this.keyRow = new byte[step];
            this.mouseButton = new byte[step];
            this.status = new byte[step];
        }
        /// <summary>
        /// Leaves the step arrays null, so callers must allocate them before indexing.
        /// </summary>
        public ProgKey()
        {
            //! nothing
        }
        public ProgKey Clone()
        {
            ProgKey key = new ProgKey();
            key.step = this.step;
            key.isRoll = this.isRoll;
            key.isComboMode = this.isComboMode;
            key.rollDelay = this.rollDelay;
            // The arrays are copied only when step > 0. With step 0 the clone keeps null arrays
            // even if the source has allocated ones. upCnt and downCnt are not copied and start at
            // 0 in the clone.
            if (this.step > 0)
            {
                // Array.Clone makes a shallow copy, which is a full copy here because the elements
                // are value types. Edits to the clone do not reach the source.
                key.interval = (uint[])this.interval.Clone();
                key.type = (byte[])this.type.Clone();
                key.keyCol = (byte[])this.keyCol.Clone();
                key.keyRow = (byte[])this.keyRow.Clone();
                key.mouseButton = (byte[])this.mouseButton.Clone();
                key.status = (byte[])this.status.Clone();
            }

            return key;
        }
    }

    /// <summary>
    /// 媒体按键类型
    /// </summary>
    [Serializable]
    public class MediaKey
    {
        public byte index;
        public byte data;

        public MediaKey Clone()
        {
            MediaKey key = new MediaKey();
            key.index = this.index;
            key.data = this.data;
            return key;
        }
        public MediaKey(byte index, byte data)
        {
            this.index = index;
            this.data = data;
        }
        public MediaKey()
        {
            // The default instance points at index 1, not 0, so a new MediaKey starts on the
            // second media entry.
            index = 1;
            data = 0;
        }
    }

    /// <summary>
    /// 按键上的键定义， 组织既有模块按键，又有键盘程式，还有媒体按键
    /// </summary>
    [Serializable]
    public class Key
    {
        public byte mode;
        public byte locked;
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;
        /// <summary>
        /// The mod, prog and media parts all start null and are filled in only for the kind of key
        /// in use.
        /// </summary>
        public Key()
        {
            //! doing nothing
        }
    }

    /// <summary>
    /// 所有板按键程式的综合结构体
    /// </summary>
    [Serializable]
    public class FullKeyProg
    {
        public uint uid;
        public uint allStep;
        public Key[,] key;

        /// <summary>
        /// Default grid of 6 rows by 17 columns, matching IsPhyKey's column bound. Every cell holds
        /// a Key object so lookups never hit null.
        /// </summary>
        public FullKeyProg()
        {
            this.key = new Key[6, 17];
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 17; j++)
                {
                    key[i, j] = new Key();
                }
            }
        }
        /// <summary>
        /// A zero row or column count gives an empty grid.
        /// </summary>
        public FullKeyProg(byte row_cnt, byte col_cnt)
        {
            this.key = new Key[row_cnt, col_cnt];
            for (int i = 0; i < row_cnt; i++)
            {
                for (int j = 0; j < col_cnt; j++)
                {
                    key[i, j] = new Key();
                }
            }
        }
    }
}
