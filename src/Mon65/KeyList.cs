namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// 键盘键值转换索引类，用于将 Windows 虚拟键码转换为设备内部键盘索引
    /// 设备支持 6 行 x 21 列 的键位索引
    /// </summary>
    public class KeyList
    {

        /// <summary>
        /// Windows 虚拟键码到设备键盘索引的映射表
        /// 第一维：虚拟键码（0x00-0xDE）
        /// 第二维：[0]=行索引, [1]=列索引，值为 255 表示无效/不支持
        /// </summary>
        public static readonly byte[,] VK_TO_INDEX =
            {
                           { 255, 255 },   //x00
           { 255, 255 },   //x01
           { 255, 255 },   //x02
           { 255, 255 },   //x03
           { 255, 255 },   //x04
           { 255, 255 },   //x05
           { 255, 255 },   //x06
           { 255, 255 },   //x07
           { 1, 13 },   //x08
           { 2, 0 },   //x09
           { 255, 255 },   //x0A
           { 255, 255 },   //x0B
           { 255, 255 },   //x0C
           { 3, 13 },   //x0D
           { 255, 255 },   //x0E
           { 255, 255 },   //x0F
           { 255, 255 },   //x10
           { 255, 255 },   //x11
           { 255, 255 },   //x12
           { 3, 15 },   //x13
           { 3, 0 },   //x14
           { 255, 255 },   //x15
           { 255, 255 },   //x16
           { 255, 255 },   //x17
           { 255, 255 },   //x18
           { 255, 255 },   //x19
           { 255, 255 },   //x1A
           { 1, 0 },   //x1B
           { 255, 255 },   //x1C
           { 255, 255 },   //x1D
           { 255, 255 },   //x1E
           { 255, 255 },   //x1F
           { 5, 6 },   //x20
           { 3, 14 },   //x21
           { 4, 14 },   //x22
           { 3, 16 },   //x23
           { 2, 16 },   //x24
           { 5, 12 },   //x25
           { 4, 13 },   //x26
           { 5, 14 },   //x27
           { 5, 13 },   //x28
           { 255, 255 },   //x29
           { 255, 255 },   //x2A
           { 255, 255 },   //x2B
           { 1, 15 },   //x2C
           { 1, 16 },   //x2D
           { 2, 14 },   //x2E
           { 255, 255 },   //x2F
           { 1, 10 },   //x30
           { 1, 1 },   //x31
           { 1, 2 },   //x32
           { 1, 3 },   //x33
           { 1, 4 },   //x34
           { 1, 5 },   //x35
           { 1, 6 },   //x36
           { 1, 7 },   //x37
           { 1, 8 },   //x38
           { 1, 9 },   //x39
           { 255, 255 },   //x3A
           { 255, 255 },   //x3B
           { 255, 255 },   //x3C
           { 255, 255 },   //x3D
           { 255, 255 },   //x3E
           { 255, 255 },   //x3F
           { 255, 255 },   //x40
           { 3, 1 },   //x41
           { 4, 6 },   //x42
           { 4, 4 },   //x43
           { 3, 3 },   //x44
           { 2, 3 },   //x45
           { 3, 4 },   //x46
           { 3, 5 },   //x47
           { 3, 6 },   //x48
           { 2, 8 },   //x49
           { 3, 7 },   //x4A
           { 3, 8 },   //x4B
           { 3, 9 },   //x4C
           { 4, 8 },   //x4D
           { 4, 7 },   //x4E
           { 2, 9 },   //x4F
           { 2, 10 },   //x50
           { 2, 1 },   //x51
           { 2, 4 },   //x52
           { 3, 2 },   //x53
           { 2, 5 },   //x54
           { 2, 7 },   //x55
           { 4, 5 },   //x56
           { 2, 2 },   //x57
           { 4, 3 },   //x58
           { 2, 6 },   //x59
           { 4, 2 },   //x5A
           { 5, 1 },   //x5B
           { 255, 255 },   //x5C
           { 5, 15 },   //x5D
           { 255, 255 },   //x5E
           { 255, 255 },   //x5F
           { 5, 17 },   //x60
           { 4, 17 },   //x61
           { 4, 18 },   //x62
           { 4, 19 },   //x63
           { 3, 17 },   //x64
           { 3, 18 },   //x65
           { 3, 19 },   //x66
           { 2, 17 },   //x67
           { 2, 18 },   //x68
           { 2, 19 },   //x69
           { 1, 19 },   //x6A
           { 2, 20 },   //x6B
           { 255, 255 },   //x6C
           { 1, 20 },   //x6D
           { 5, 19 },   //x6E
           { 1, 18 },   //x6F
           { 0, 2 },   //x70
           { 0, 3 },   //x71
           { 0, 4 },   //x72
           { 0, 5 },   //x73
           { 0, 6 },   //x74
           { 0, 7 },   //x75
           { 0, 8 },   //x76
           { 0, 9 },   //x77
           { 0, 10 },   //x78
           { 0, 11 },   //x79
           { 0, 12 },   //x7A
           { 0, 13 },   //x7B
           { 255, 255 },  //x7C F13
           { 255, 255 },  //x7D F14
           { 255, 255 },  //x7E F15
           { 255, 255 },  //x7F F16
           { 255, 255 },  //x80 F17
           { 255, 255 },  //x81 F18
           { 255, 255 },  //x82 F19
           { 255, 255 },  //x83 F20
           { 255, 255 },   //x84 F21
           { 255, 255 },  //x85 F22
           { 255, 255 },   //x86 F23
           { 255, 255 },  //x87 F24
           { 255, 255 },   //x88
           { 255, 255 },   //x89
           { 255, 255 },   //x8A
           { 255, 255 },   //x8B
           { 255, 255 },   //x8C
           { 255, 255 },   //x8D
           { 255, 255 },   //x8E
           { 255, 255 },   //x8F
           { 1, 17 },   //x90
           { 2, 15 },   //x91
           { 255, 255 },   //x92
           { 255, 255 },   //x93
           { 255, 255 },   //x94
           { 255, 255 },   //x95
           { 255, 255 },   //x96
           { 255, 255 },   //x97
           { 255, 255 },   //x98
           { 255, 255 },   //x99
           { 255, 255 },   //x9A
           { 255, 255 },   //x9B
           { 255, 255 },   //x9C
           { 255, 255 },   //x9D
           { 255, 255 },   //x9E
           { 255, 255 },   //x9F
           { 4, 0 },   //xA0
           { 4, 12 },   //xA1
           { 5, 0 },   //xA2
           { 5, 11 },   //xA3
           { 5, 2 },   //xA4
           { 5, 9 },   //xA5
           { 255, 255 },   //xA6
           { 255, 255 },   //xA7
           { 255, 255 },   //xA8
           { 255, 255 },   //xA9
           { 255, 255 },   //xAA
           { 255, 255 },   //xAB
           { 255, 255 },   //xAC
           { 255, 255 },   //xAD
           { 255, 255 },   //xAE
           { 255, 255 },   //xAF
           { 255, 255 },   //xB0
           { 255, 255 },   //xB1
           { 255, 255 },   //xB2
           { 255, 255 },   //xB3
           { 255, 255 },   //xB4
           { 255, 255 },   //xB5
           { 255, 255 },   //xB6
           { 255, 255 },   //xB7
           { 255, 255 },   //xB8
           { 255, 255 },   //xB9
           { 3, 10 },   //xBA
           { 1, 12 },   //xBB
           { 4, 9 },   //xBC
           { 1, 11 },   //xBD
           { 4, 10 },   //xBE
           { 4, 11 },   //xBF
           { 1, 14 },   //xC0
           { 255, 255 },   //xC1
           { 255, 255 },   //xC2
           { 255, 255 },   //xC3
           { 255, 255 },   //xC4
           { 255, 255 },   //xC5
           { 255, 255 },   //xC6
           { 255, 255 },   //xC7
           { 255, 255 },   //xC8
           { 255, 255 },   //xC9
           { 255, 255 },   //xCA
           { 255, 255 },   //xCB
           { 255, 255 },   //xCC
           { 255, 255 },   //xCD
           { 255, 255 },   //xCE
           { 255, 255 },   //xCF
           { 255, 255 },   //xD0
           { 255, 255 },   //xD1
           { 255, 255 },   //xD2
           { 255, 255 },   //xD3
           { 255, 255 },   //xD4
           { 255, 255 },   //xD5
           { 255, 255 },   //xD6
           { 255, 255 },   //xD7
           { 255, 255 },   //xD8
           { 255, 255 },   //xD9
           { 255, 255 },   //xDA
           { 2, 11 },   //xDB
           { 2, 13 },   //xDC
           { 2, 12 },   //xDD
           { 3, 11 },   //xDE
                    
            };

        /// <summary>
        /// 键盘按键名称映射表
        /// 第一维：设备行（0-5）
        /// 第二维：设备列（0-20）
        /// 值：按键显示名称，空字符串表示该位置无按键
        /// </summary>
        public static readonly string[,] keyStr =
            {
                {"","",
                 Messages.StringTable.Get(19056), Messages.StringTable.Get(19064),
                 Messages.StringTable.Get(19072), Messages.StringTable.Get(19080),
                 Messages.StringTable.Get(19088), Messages.StringTable.Get(19096),
                 Messages.StringTable.Get(19104), Messages.StringTable.Get(19112),
                 Messages.StringTable.Get(19120), Messages.StringTable.Get(19128),
                 Messages.StringTable.Get(19138), Messages.StringTable.Get(19148),
                 "","","","","","",""},
                {Messages.StringTable.Get(19046), Messages.StringTable.Get(19222),
                 Messages.StringTable.Get(1086), Messages.StringTable.Get(19228),
                 Messages.StringTable.Get(4806), Messages.StringTable.Get(6026),
                 Messages.StringTable.Get(19234), Messages.StringTable.Get(19240),
                 Messages.StringTable.Get(19246), Messages.StringTable.Get(19252),
                 Messages.StringTable.Get(4800), Messages.StringTable.Get(3516),
                 Messages.StringTable.Get(19258), Messages.StringTable.Get(19264),
                 Messages.StringTable.Get(19216), Messages.StringTable.Get(35368),
                 Messages.StringTable.Get(19168), Messages.StringTable.Get(19276),
                 Messages.StringTable.Get(19286), Messages.StringTable.Get(19300),
                 Messages.StringTable.Get(19314)},
                {Messages.StringTable.Get(19338), Messages.StringTable.Get(19348),
                 Messages.StringTable.Get(19354), Messages.StringTable.Get(19360),
                 Messages.StringTable.Get(19366), Messages.StringTable.Get(19372),
                 Messages.StringTable.Get(19378), Messages.StringTable.Get(19384),
                 Messages.StringTable.Get(19390), Messages.StringTable.Get(19396),
                 Messages.StringTable.Get(19402), Messages.StringTable.Get(19408),
                 Messages.StringTable.Get(19414), Messages.StringTable.Get(19420),
                 Messages.StringTable.Get(19158), Messages.StringTable.Get(19328),
                 Messages.StringTable.Get(19630), Messages.StringTable.Get(19426),
                 Messages.StringTable.Get(19440), Messages.StringTable.Get(19454),
                 Messages.StringTable.Get(19468)},
                {Messages.StringTable.Get(19496), Messages.StringTable.Get(19508),
                 Messages.StringTable.Get(19514), Messages.StringTable.Get(19520),
                 Messages.StringTable.Get(19526), Messages.StringTable.Get(19532),
                 Messages.StringTable.Get(19538), Messages.StringTable.Get(19544),
                 Messages.StringTable.Get(19550), Messages.StringTable.Get(19556),
                 Messages.StringTable.Get(19562), Messages.StringTable.Get(19568),
                 "", Messages.StringTable.Get(19574),
                 Messages.StringTable.Get(50600), Messages.StringTable.Get(60504),
                 Messages.StringTable.Get(19790), Messages.StringTable.Get(19588),
                 Messages.StringTable.Get(19602), Messages.StringTable.Get(19616),
                 ""},
                {Messages.StringTable.Get(19642), "",
                 Messages.StringTable.Get(19660), Messages.StringTable.Get(19666),
                 Messages.StringTable.Get(19672), Messages.StringTable.Get(19678),
                 Messages.StringTable.Get(19684), Messages.StringTable.Get(19690),
                 Messages.StringTable.Get(19696), Messages.StringTable.Get(19702),
                 Messages.StringTable.Get(17728), Messages.StringTable.Get(19708),
                 Messages.StringTable.Get(19714), Messages.StringTable.Get(19732),
                 Messages.StringTable.Get(85430), "", "",
                 Messages.StringTable.Get(19738), Messages.StringTable.Get(19752),
                 Messages.StringTable.Get(19766), Messages.StringTable.Get(19780)},
                {Messages.StringTable.Get(19800), Messages.StringTable.Get(19816),
                 Messages.StringTable.Get(19830), "", "", "",
                 Messages.StringTable.Get(19844), "", "",
                 Messages.StringTable.Get(19858), Messages.StringTable.Get(19888),
                 Messages.StringTable.Get(19872), Messages.StringTable.Get(19896),
                 Messages.StringTable.Get(19902), Messages.StringTable.Get(19908),
                 Messages.StringTable.Get(19942), "",
                 Messages.StringTable.Get(19914), "",
                 Messages.StringTable.Get(19928), ""},
                
            };

        /// <summary>
        /// ProgStep.Name indexes this array directly with a step's mouseButton value, so that value
        /// must be 0-10. A value of 11 or more throws IndexOutOfRangeException. Slots 0 and 3 are
        /// empty strings and show as blank names. The index constants below, 5 through 10, all fall
        /// inside this range.
        /// </summary>
        public static readonly string[] mouseStr = { "",
            Messages.StringTable.Get(19954),
            Messages.StringTable.Get(19968),
                                "",
            Messages.StringTable.Get(19982),
            Messages.StringTable.Get(19996),
            Messages.StringTable.Get(20016),
            Messages.StringTable.Get(20040),
            Messages.StringTable.Get(20060),
            Messages.StringTable.Get(20084),
            Messages.StringTable.Get(20108)};

        /// <summary>滚轮向上 按键索引</summary>
        public static byte WHEEL_UP_INDEX = 5;
        /// <summary>滚轮向下 按键索引</summary>
        public static byte WHEEL_DOWN_INDEX = 6;
        /// <summary>鼠标向上 按键索引</summary>
        public static byte MOUSE_UP_INDEX = 7;
        /// <summary>鼠标向下 按键索引</summary>
        public static byte MOUSE_DOWN_INDEX = 8;
        /// <summary>鼠标向左 按键索引</summary>
        public static byte MOUSE_LEFT_INDEX = 9;
        /// <summary>鼠标向右 按键索引</summary>
        public static byte MOUSE_RIGHT_INDEX = 10;

        /// <summary>
        /// 检测特殊按键，将带扩展键标志的回车键映射到第 4 行第 20 列
        /// </summary>
        /// <param name="vkCode">虚拟键码（包含扩展键标志）</param>
        /// <param name="row">输出：转换后的行索引</param>
        /// <param name="col">输出：转换后的列索引</param>
        public static void EnterDetected(int vkCode, ref byte row, ref byte col)
        {
            // 检测是否为回车键（0x0D）且是小键盘回车（扩展键标志 0x0100）
            if (((vkCode & 0xFF) == 0x0D) && ((vkCode & 0x0F00) == 0x0100))
            {
                // Both tests must hold: the low byte is 0x0D and bits 8-11 equal exactly 1. For
                // example, 0x010D is moved to row 4, column 20. For 0x000D or 0x030D, row and col
                // keep whatever the caller set, such as the table's 3, 13 for 0x0D. This method
                // only writes on a match, so a table lookup done after this call would undo it.
                // Mask the code with 0xFF before indexing VK_TO_INDEX. That table has rows only
                // for 0x00-0xDE, so an unmasked 0x010D lies past its end.
                row = 4;
                // Column 20 is above 14, so IsPhyKey refuses this position.
                col = 20;
            }
        }

        /// <summary>
        /// 检查将要按下的物理按键是否可用
        /// </summary>
        /// <param name="appRow">应用层行索引</param>
        /// <param name="appCol">应用层列索引</param>
        /// <returns>true: 可用按键, false: 被限制使用</returns>
        public static bool IsPhyKey(byte appRow, byte appCol)
        {
            // 255 is the table's marker for an unsupported code. The row test is the one that
            // matters here. A column of 255 would also fail the column test below, but a row of
            // 255 would pass the row >= 1 test.
            if ((appCol == 255) || (appRow == 255))
            {
                return false;
            }

            // 不能使用 Row=0 行的任何键
            // 不能使用 第15列及往后的键
            if ((appRow >= 1) && (appCol <= 14))
            {
                // The accepted area is row 1 and up, columns 0-14. For rows taken from VK_TO_INDEX
                // (at most 5), that is five rows by fifteen columns, the same shape as
                // FullKeyProg.key. Examples from the table: 0x1B gives 1, 0 and is accepted. 0x21
                // gives 3, 14 and is accepted as the last allowed column. 0x70 gives 0, 2 and is
                // refused for its row. 0x60 gives 5, 17 and is refused for its column.
                return true;
            }

            // Row 0, which holds the codes 0x70-0x7B, and every column from 15 onward end up here.
            return false;
        }
    }
}
