namespace RenraDex.Keyboard.SK108
{
    public class KeyList
    {
        /// <summary>
        /// Moves the second Enter key to its own matrix slot, since VK_TO_INDEX gives both Enter
        /// keys the same position.
        /// </summary>
        public static void EnterDetected(int vkCode, ref byte row, ref byte col)
        {
            // Only an Enter whose bits 8-11 equal 1 (the keypad Enter) is moved to row 4, col 20; any
            // other code leaves row and col untouched, so callers must set them first.
            if ((vkCode & 0xFF) == 0x0D && (vkCode & 0xF00) == 0x100)   /* Enter key */
            {
                row = 4;
                col = 20;
            }
        }
        /// <summary>
        /// 0xFF in either coordinate marks a key with no matrix position; appRow &gt;= 0 always
        /// holds for a byte, so only appCol &lt;= 20 limits the range.
        /// </summary>
        public static bool IsPhyKey(byte appRow, byte appCol)
        {
            if (appCol != 0xFF && appRow != 0xFF 
                && appRow >= 0 && appCol <= 20) 
                return true;
            else 
                return false;
        }
        /// <summary>
        /// Indexed by virtual-key code, each pair is {row, col}; {255, 255} means the key has no
        /// position, laid out on SK108's 6 x 21 key table (ME_list.keyStr). Example: code 0x41 ('A') is
        /// index 65, giving row 3, col 1. Codes above 222 are
        /// out of range and would throw.
        /// </summary>
        public static readonly byte[,] VK_TO_INDEX = new byte[,]{
            {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {  1,  13}, {  2,   0}, {255, 255}, {255, 255}, {255, 255}, {  3,  13}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {  0,  16}, //  20
            {  3,   0}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {  0,   0}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {  5,   6}, {  1,  16}, {  2,  16}, {  2,  15}, {  1,  15}, {  5,  14}, {  4,  15}, {  5,  16}, //  40
            {  5,  15}, {255, 255}, {255, 255}, {255, 255}, {  0,  14}, {  1,  14}, {  2,  14}, {255, 255}, {  1,  10}, {  1,   1}, {  1,   2}, {  1,   3}, {  1,   4}, {  1,   5}, {  1,   6}, {  1,   7}, {  1,   8}, {  1,   9}, {255, 255}, {255, 255}, //  60
            {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {  3,   1}, {  4,   6}, {  4,   4}, {  3,   3}, {  2,   3}, {  3,   4}, {  3,   5}, {  3,   6}, {  2,   8}, {  3,   7}, {  3,   8}, {  3,   9}, {  4,   8}, {  4,   7}, {  2,   9}, //  80
            {  2,  10}, {  2,   1}, {  2,   4}, {  3,   2}, {  2,   5}, {  2,   7}, {  4,   5}, {  2,   2}, {  4,   3}, {  2,   6}, {  4,   2}, {  5,   1}, {255, 255}, {  5,  12}, {255, 255}, {255, 255}, {  5,  17}, {  4,  17}, {  4,  18}, {  4,  19}, // 100
            {  3,  17}, {  3,  18}, {  3,  19}, {  2,  17}, {  2,  18}, {  2,  19}, {  1,  19}, {  2,  20}, {255, 255}, {  1,  20}, {  5,  19}, {  1,  18}, {  0,   2}, {  0,   3}, {  0,   4}, {  0,   5}, {  0,   6}, {  0,   7}, {  0,   8}, {  0,   9}, // 120
            {  0,  10}, {  0,  11}, {  0,  12}, {  0,  13}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, // 140
            {255, 255}, {255, 255}, {255, 255}, {255, 255}, {  1,  17}, {  0,  15}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, // 160
            {  4,   0}, {  4,  13}, {  5,   0}, {  5,  13}, {  5,   2}, {  5,  10}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, // 180
            {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {  3,  10}, {  1,  12}, {  4,   9}, {  1,  11}, {  4,  10}, {  4,  11}, {  1,   0}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, // 200
            {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {  2,  11}, // 220
            {  2,  13}, {  2,  12}, {  3,  11}
        };

        /// <summary>
        /// Labels by [row, col], 6 rows of 21: the key names of SK108's key table (ME_list.keyStr).
        /// </summary>
        public static readonly string[,] keyStr = ME_list.keyStr;
        /// <summary>
        /// Indexed by mouse button code; empty strings are codes with no label here.
        /// </summary>
        public static readonly string[] mouseStr = new string[] {
            "", "MOUSE_LCLICK", "MOUSE_RCLICK", "", "", "MOUSE_WHEEL_UP", "MOUSE_WHEEL_DOWN", "MOUSE_UP", "MOUSE_DOWN", "MOUSE_LEFT", "MOUSE_RIGHT"
        };
        /// <summary>
        /// These indices point into mouseStr and must stay in step with its order.
        /// </summary>
        public static byte WHEEL_UP_INDEX = 5;
        public static byte WHEEL_DOWN_INDEX = 6;
        public static byte MOUSE_UP_INDEX = 7;
        public static byte MOUSE_DOWN_INDEX = 8;
        public static byte MOUSE_LEFT_INDEX = 9;
        public static byte MOUSE_RIGHT_INDEX = 10;
    }
}
