namespace RenraDex.Keyboard.MC65
{
    public class KeyList
    {
        /// <summary>
        /// Indexed by Windows virtual-key code 0x00..0xDE; each entry is {row, col} into keyStr.
        /// {255,255} means the code has no key on this board. Codes above 0xDE have no entry, so
        /// callers must bound-check before indexing or an IndexOutOfRangeException follows.
        /// </summary>
        public static readonly byte[,] VK_TO_INDEX = {
            {255,255},//0x00       未定义
            {255,255},//0x01       鼠标左键
            {255,255},//0x02       鼠标右键
            {255,255},//0x03       Cancel
            {255,255},//0x04       鼠标中键
            {255,255},//0x05       X1 鼠标按钮
            {255,255},//0x06       X2 鼠标按钮
            {255,255},//0x07       未定义
            {1,13},//0x08       Backspace
            {2,0},//0x09       Tab
            {255,255},//0x0A       保留
            {255,255},//0x0B      保留
            {255,255},//0x0C      CLEAR 键
            {3,13},//0x0D      Enter
            {255,255},//0x0E      未定义
            {255,255},//0x0F      未定义
            {255,255},// 0x10      SHIFT 键
            {255,255},//0x11      CTRL 键
            {255,255},//0x12      ALT 键
            {0,16},//0x13      PAUSE 键
            {3,0},//0x14      CAPS LOCK 键
            {255,255},//0x15      保留用于输入法编辑器 (IME) 的 Kana 模式
            {255,255},//0x16      保留
            {255,255},//0x17      保留用于 IME 的 Junja 模式
            {255,255},//0x18      保留用于 IME 的 final 模式
            {255,255},//0x19      保留用于 IME 的 Hanja 模式
            {255,255},//0x1A      未定义
            {0,0},//0x1B      ESC 键
            {255,255},//0x1C      保留用于 IME 的转换模式
            {255,255},//0x1D      保留用于 IME 的非转换模式
            {255,255},//0x1E      保留用于 IME 的接受
            {255,255},//0x1F     保留用于 IME 的模式更改请求
            {5,6},//0x20     SPACEBAR 键
            { 1,15 },//0x21     PAGE UP 键
            { 2,15 },//0x22     PAGE DOWN 键
            { 0,17 },//0x23     END 键
            { 1,14},//0x24     HOME 键
            { 5,13},//0x25     左箭头键
            { 4,14},//0x26     向上键
            { 5,15},//0x27     右箭头键
            { 5,14},//0x28     向下键
            {255,255},//0x29     SELECT 键
            {255,255},//0x2A     打印键
            {255,255},//0x2B     EXECUTE 键
            { 0,14},//0x2C     PRINT SCREEN 键
            { 0,18},//0x2D     INS 键
            { 2,14},//0x2E     DEL 键
            {255,255},//0x2F     HELP 键
            { 1,10 },//0x30         0 键
            {1,1},//0x31         1 键
            {1,2},//0x32         2 键
            {1,3},//0x33         3 键
            {1,4},//0x34         4 键
            {1,5},//0x35         5 键
            {1,6},//0x36         6 键
            {1,7},//0x37         7 键
            {1,8},//0x38         8 键
            {1,9},//0x39         9 键
            {255,255},//0x3A        未定义
            {255,255},//0x3B        未定义
            {255,255},//0x3C        未定义
            {255,255},//0x3D        未定义
            {255,255},//0x3E        未定义
            {255,255},//0x3F        未定义
            {255,255},//0x40        未定义
            { 3,1},//0x41    A 键
            {4,6},//0x42    B 键
            {4,4},//0x43    C 键
            {3,3},//0x44    D 键
            {2,3},//0x45    E 键
            {3,4},//0x46    F 键
            {3,5},//0x47    G 键
            {3,6},//0x48    H 键
            {2,8},//0x49    I 键
            {3,7},//0x4A    J 键
            {3,8},//0x4B    K 键
            {3,9},//0x4C    L 键
            {4,8},//0x4D    M 键
            {4,7},//0x4E    N 键
            {2,9},//0x4F    O 键
            {2,10},//0x50    P 键
            {2,1},//0x51    Q 键
            {2,4},//0x52    R 键
            {3,2},//0x53    S 键
            {2,5},//0x54    T 键
            {2,7},//0x55    U 键
            {4,5},//0x56    V 键
            {2,2},//0x57    W 键
            {4,3},//0x58    X 键
            {2,6},//0x59   Y 键
            {4,2},//0x5A    Z 键
            {5,1},//0x5B    左 Windows 键
            {255,255},//0x5C    右 Windows 键
            { 0, 19 },//0x5D    应用程序键
            {255,255},//0x5E    保留
            {255,255},//0x5F    计算机睡眠键
            {5,16},//0x60    数字键盘 0 键
            {4,16},//0x61    数字键盘 1 键
            {4,17},//0x62    数字键盘 2 键
            {4,18},//0x63    数字键盘 3 键
            {3,16},//0x64    数字键盘 4 键
            {3,17},//0x65    数字键盘 5 键
            {3,18},//0x66    数字键盘 6 键
            {2,16},//0x67    数字键盘 7 键
            {2,17},//0x68    数字键盘 8 键
            {2,18},//0x69    数字键盘 9 键
            {1,18},//0x6A    乘号键
            {2,19},//0x6B    加号键
            {4,16},//0x6C    分隔符键
            {1,19},//0x6D    减号键
            {5,18},//0x6E    小数点键
            {1,17},//0x6F    划分键
            {0,2},//0x70    F1 键
            {0,3},//0x71    F2 键
            {0,4},//0x72    F3 键
            {0,5},//0x73    F4 键
            {0,6},//0x74    F5 键
            {0,7},//0x75    F6 键
            {0,8},//0x76    F7 键
            {0,9},//0x77    F8 键
            {0,10},//0x78    F9 键
            {0,11},//0x79    F10 键
            {0,12},//0x7A    F11 键
            {0,13},//0x7B    F12 键
            {255,255},//0x7C    F13 键
            {255,255},//0x7D    F14 键
            {255,255},//0x7E   F15 键
            {255,255},//0x7F    F16 键
            {255,255},//0x80    F17 键
            {255,255},//0x81    F18 键
            {255,255},//0x82    F19 键
            {255,255},//0x83    F20 键
            {255,255},//0x84    F21 键
            {255,255},//0x85    F22 键
            {255,255},//0x86    F23 键
            {255,255},//0x87     F24 键
            {255,255},//0x88     保留
            {255,255},//0x89     保留
            {255,255},//0x8A     保留
            {255,255},//0x8B     保留
            {255,255},//0x8C     保留
            {255,255},//0x8D     保留
            {255,255},//0x8E     保留
            {255,255},//0x8F     保留
            {1,16},//0x90     NUM LOCK 键
            {0,15},//0x91     SCROLL LOCK 键
            {255,255},//0x92     用于 OEM 特定用途
            {255,255},//0x93     用于 OEM 特定用途
            {255,255},//0x94     用于 OEM 特定用途
            {255,255},//0x95     用于 OEM 特定用途
            {255,255},//0x96     用于 OEM 特定用途
            {255,255},//0x97     未分配
            {255,255},//0x98     未分配
            {255,255},//0x99     未分配
            {255,255},//0x9A     未分配
            {255,255},//0x9B     未分配
            {255,255},//0x9C     未分配
            {255,255},//0x9D     未分配
            {255,255},//0x9E     未分配
            {255,255},//0x9F     未分配
            {4,0},//0xA0     左 SHIFT 键
            {4,13},//0xA1     右 SHIFT 键
            {5,0},//0xA2     左 CONTROL 键
            {5,12},//0xA3     右 CONTROL 键
            {5,2},//0xA4     左 MENU 键
            {5,10},//0xA5     右 MENU 键
            {255,255},//0xA6     浏览器后退键
            {255,255},//0xA7     浏览器前进键
            {255,255},//0xA8     浏览器刷新键
            {255,255},//0xA9     浏览器停止键
            {255,255},//0xAA     浏览器搜索键
            {255,255},//0xAB     浏览器收藏夹键
            {255,255},//0xAC     浏览器开始和主页键
            {255,255},//0xAD     静音键
            {255,255},//0xAE     降低音量键
            {255,255},//0xAF     增大音量键
            {255,255},//0xB0     下一曲目键
            {255,255},//0xB1     上一曲目键
            {255,255},//0xB2     停止媒体键
            {255,255},//0xB3     播放/暂停媒体键
            {255,255},//0xB4     启动邮件键
            {255,255},//0xB5     选择媒体键
            {255,255},//0xB6     启动应用程序 1 键
            {255,255},//0xB7     启动应用程序 2 键
            {255,255},//0xB8     保留
            {255,255},//0xB9     保留
            {3,10},//0xBA     将分号键用于各种键盘;对于US标准键盘，为;:键
            {1,12},//0xBB     对于任何国家/地区，加号键
            {4,9},//0xBC     用于任何国家/地区的逗号键
            {1,11},//0xBD     对于任何国家/地区，连字符键
            {4,10},//0xBE     对于任何国家/地区，时间句点键
            {4,11},//0xBF     将正斜杠键用于各种键盘；对于美国标准键盘，为/？键
            {1,0},//0xC0     将刻录键用于各种键盘；对于美国标准键盘，为`~ 键
            {255,255},//0xC1     保留
            {255,255},//0xC2     保留
            {255,255},//0xC3     保留
            {255,255},//0xC4     保留
            {255,255},//0xC5     保留
            {255,255},//0xC6     保留
            {255,255},//0xC7     未分配
            {255,255},//0xC8     未分配
            {255,255},//0xC9     未分配
            {255,255},//0xCA     未分配
            {255,255},//0xCB     未分配
            {255,255},//0xCC     未分配
            {255,255},//0xCD     未分配
            {255,255},//0xCE     未分配
            {255,255},//0xCF     未分配
            {255,255},//0xD0     未分配
            {255,255},//0xD1     未分配
            {255,255},//0xD2     未分配
            {255,255},//0xD3     未分配
            {255,255},//0xD4     未分配
            {255,255},//0xD5     未分配
            {255,255},//0xD6     未分配
            {255,255},//0xD7     未分配
            {255,255},//0xD8     未分配
            {255,255},//0xD9     未分配
            {255,255},//0xDA     未分配
            {2,11},//0xDB    对于美国标准键盘，[{ 键
            {2,13},//0xDC    对于美国标准键盘，\| 键
            {2,12},//0xDD    对于美国标准键盘，]} 键
            {3,11},//0xDE    对于美国标准键盘，'" 键
        };

        /// <summary>
        /// Six rows of twenty columns, matching the row and column values stored in VK_TO_INDEX.
        /// Empty strings mark grid cells with no physical key. Labels are resolved once, when the
        /// class is first touched, so a later language change does not update them.
        /// </summary>
        public static readonly string[,] keyStr = {
            //0行 第一行
            {
                Global.GetString("LANG_KEY_ESC"),"",Global.GetString("LANG_KEY_F1"),Global.GetString("LANG_KEY_F2"),Global.GetString("LANG_KEY_F3"),Global.GetString("LANG_KEY_F4"),Global.GetString("LANG_KEY_F5"),Global.GetString("LANG_KEY_F6"),Global.GetString("LANG_KEY_F7"),Global.GetString("LANG_KEY_F8"),Global.GetString("LANG_KEY_F9"),Global.GetString("LANG_KEY_F10"),Global.GetString("LANG_KEY_F11"),Global.GetString("LANG_KEY_F12"),Global.GetString("LANG_KEY_PRINT_SCREEN"),Global.GetString("LANG_KEY_SCROLL_LOCK"),Global.GetString("LANG_KEY_PAUSE"),Global.GetString("LANG_KEY_END"),Global.GetString("LANG_KEY_INS"),Global.GetString("LANG_KEY_MENU")
            },
            //1行 第二行
            {
                Global.GetString("LANG_KEY_~"),Global.GetString("LANG_KEY_1"),Global.GetString("LANG_KEY_2"),Global.GetString("LANG_KEY_3"),Global.GetString("LANG_KEY_4"),Global.GetString("LANG_KEY_5"),Global.GetString("LANG_KEY_6"),Global.GetString("LANG_KEY_7"),Global.GetString("LANG_KEY_8"),Global.GetString("LANG_KEY_9"),Global.GetString("LANG_KEY_0"),Global.GetString("LANG_KEY_-"),Global.GetString("LANG_KEY_="),Global.GetString("LANG_KEY_BACKSPACE"),Global.GetString("LANG_KEY_HOME"),Global.GetString("LANG_KEY_PAGE_UP"),Global.GetString("LANG_KEY_NUM_LOCK"),Global.GetString("LANG_KEY_DIV"),Global.GetString("LANG_KEY_NUM_*"),Global.GetString("LANG_KEY_NUM_-")
            },
            //2行 第三行
            {
                Global.GetString("LANG_KEY_TAB"),Global.GetString("LANG_KEY_Q"),Global.GetString("LANG_KEY_W"),Global.GetString("LANG_KEY_E"),Global.GetString("LANG_KEY_R"),Global.GetString("LANG_KEY_T"),Global.GetString("LANG_KEY_Y"),Global.GetString("LANG_KEY_U"),Global.GetString("LANG_KEY_I"),Global.GetString("LANG_KEY_O"),Global.GetString("LANG_KEY_P"),Global.GetString("LANG_KEY_["),Global.GetString("LANG_KEY_]"),Global.GetString("LANG_KEY_\\"),Global.GetString("LANG_KEY_DEL"),Global.GetString("LANG_KEY_PAGE_DOWN"),Global.GetString("LANG_KEY_NUM_7"),Global.GetString("LANG_KEY_NUM_8"),Global.GetString("LANG_KEY_NUM_9"),Global.GetString("LANG_KEY_NUM_+")
            },
            //3行 第四行
            {
                Global.GetString("LANG_KEY_CAPS"),Global.GetString("LANG_KEY_A"),Global.GetString("LANG_KEY_S"),Global.GetString("LANG_KEY_D"),Global.GetString("LANG_KEY_F"),Global.GetString("LANG_KEY_G"),Global.GetString("LANG_KEY_H"),Global.GetString("LANG_KEY_J"),Global.GetString("LANG_KEY_K"),Global.GetString("LANG_KEY_L"),Global.GetString("LANG_KEY_;"),Global.GetString("LANG_KEY_'"),"",Global.GetString("LANG_KEY_ENTER"),"","",Global.GetString("LANG_KEY_NUM_4"),Global.GetString("LANG_KEY_NUM_5"),Global.GetString("LANG_KEY_NUM_6"),""
            },
            //4行 第五行
            {
                Global.GetString("LANG_KEY_LSHIFT"),"",Global.GetString("LANG_KEY_Z"),Global.GetString("LANG_KEY_X"),Global.GetString("LANG_KEY_C"),Global.GetString("LANG_KEY_V"),Global.GetString("LANG_KEY_B"),Global.GetString("LANG_KEY_N"),Global.GetString("LANG_KEY_M"),Global.GetString("LANG_KEY_,"),Global.GetString("LANG_KEY_."),Global.GetString("LANG_KEY_/"),"",Global.GetString("LANG_KEY_RSHIFT"),Global.GetString("LANG_KEY_UP"),"",Global.GetString("LANG_KEY_NUM_1"),Global.GetString("LANG_KEY_NUM_2"),Global.GetString("LANG_KEY_NUM_3"),Global.GetString("LANG_KEY_NUM_ENTER")
            },
            //5行 第六行
            {
                Global.GetString("LANG_KEY_CTRL_LEFT"),Global.GetString("LANG_KEY_WIN_LEFT"),Global.GetString("LANG_KEY_ALT_LEFT"),"","","",Global.GetString("LANG_KEY_SPACE"),"","","",Global.GetString("LANG_KEY_ALT_RIGHT"),Global.GetString("LANG_KEY_FN"),Global.GetString("LANG_KEY_CTRL_RIGHT"),Global.GetString("LANG_KEY_LEFT"),Global.GetString("LANG_KEY_DOWN"),Global.GetString("LANG_KEY_RIGHT"),Global.GetString("LANG_KEY_NUM_0"),"",Global.GetString("LANG_KEY_NUM_MORE_POINT"),""
            }
        };
        /// <summary>
        /// Indexed by mouse code. Index 0 and 3 are empty, so codes 1, 2 and 4 line up with the
        /// left, right and middle button labels. The index constants below must stay in step with
        /// the order of this array.
        /// </summary>
        public static readonly string[] mouseStr = { "",Global.GetString("LANG_KEY_MOUSE_LEFT_CLICK"),Global.GetString("LANG_KEY_MOUSE_RIGHT_CLICK"),"",Global.GetString("LANG_KEY_MOUSE_MIDDLE_CLICK"),Global.GetString("LANG_KEY_MOUSE_WHEEL_UP"),Global.GetString("LANG_KEY_MOUSE_WHEEL_DOWN"),Global.GetString("LANG_KEY_MOUSE_MOVE_UP"),Global.GetString("LANG_KEY_MOUSE_MOVE_DOWN"),Global.GetString("LANG_KEY_MOUSE_MOVE_LEFT"),Global.GetString("LANG_KEY_MOUSE_MOVE_RIGHT")};
        public static byte WHEEL_UP_INDEX = 5;
        public static byte WHEEL_DOWN_INDEX = 6;
        public static byte MOUSE_UP_INDEX = 7;
        public static byte MOUSE_DOWN_INDEX = 8;
        public static byte MOUSE_LEFT_INDEX = 9;
        public static byte MOUSE_RIGHT_INDEX = 10;
        /// <summary>
        /// Two rows of eight media labels; empty strings mark unused slots.
        /// </summary>
        public static readonly string[,] mediaStr = {
            {
                Global.GetString("LANG_KEY_VOLUME_UP"),Global.GetString("LANG_KEY_VOLUME_DOWN"),Global.GetString("LANG_KEY_VOLUME_MUTE"),Global.GetString("LANG_KEY_PLAY_PAUSE"),Global.GetString("LANG_KEY_STOP_PLAY"),Global.GetString("LANG_KEY_NEXT_MUSIC"),Global.GetString("LANG_KEY_PREVIOUS_MUSIC"),Global.GetString("LANG_KEY_AIRPLANE_MODE")
            },
            {
                "",Global.GetString("LANG_KEY_WAKEUP"),Global.GetString("LANG_KEY_VOICE_WAKEUP"),Global.GetString("LANG_KEY_MIC_MUTE"),"","","",""
            }
        };
        /// <summary>
        /// Sixteen single-bit masks; their order, not their value, gives the position each bit
        /// belongs to.
        /// </summary>
        public static uint[] ScanValueList =
            {
                0x200, 0x1000, 0x08000000, 0x0080, 0x0100, 0x0800, 0x010000, 0x08, 0x02000000, 0x080000, 0x0100000, 0x040000,
                0x8000, 0x020000, 0x4000, 0x40000000
            };

        /// <summary>
        /// Enter and numpad Enter share virtual-key 0x0D, so VK_TO_INDEX always yields row 3, col
        /// 13. When bit 0x100 is set in vkCode, the position is overridden to numpad Enter at row
        /// 4, col 19. For example, 0x10D gives row 4, col 19, while 0x0D leaves row and col
        /// unchanged.
        /// </summary>
        public static void EnterDetected(int vkCode, ref byte row, ref byte col)
        {
            // Only the low byte is compared with '\r' (0x0D) and only the 0xF00 nibble with 0x100,
            // so other high bits do not affect the test.
            if ((vkCode & 0xFF) == (byte)'\r' && (vkCode & 0xF00) == 0x100)
            {
                row = 4;
                col = 19;
            }
        }

        /// <summary>
        /// 判断当前行列的键是否存在，client专用
        /// </summary>
        /// <param name="appRow"></param>
        /// <param name="appCol"></param>
        /// <returns></returns>
        public static bool IsPhyKey(byte appRow, byte appCol)
        {
            // 255 is the "no key" marker from VK_TO_INDEX.
            if (appCol == 255 || appRow == 255)
                return false;
            // Row 0 and columns above 15 count as not physical here. That leaves rows 1..5 and
            // columns 0..15.
            if (appRow < 1 || appCol > 15)
                return false;

            return true;
        }

        /// <summary>
        /// 应用层index转为物理层index
        /// </summary>
        /// <param name="appRow"></param>
        /// <param name="appCol"></param>
        public static void AppToPhyIndex(ref byte appRow,ref byte appCol)
        {
            // Drops row 0, which IsPhyKey rejects, so app rows 1..5 become physical rows 0..4,
            // matching the 5x16 FullKeyProg grid. Column is passed through unchanged. Calling this
            // with row 0 wraps the byte to 255.
            appRow--;
        }
        /// <summary>
        /// 物理层index转为应用层index
        /// </summary>
        /// <param name="appRow"></param>
        /// <param name="appCol"></param>
        public static void PhyToAppIndex(ref byte appRow, ref byte appCol)
        {
            // Inverse of AppToPhyIndex. Physical row 255 would wrap to 0.
            appRow++;
        }
    }
}
