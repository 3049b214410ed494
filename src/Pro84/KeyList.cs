namespace RenraDex.Keyboard.Pro84
{
    /// <summary>
    /// Pro84's key table: Windows virtual-key code to {row, col} of its 6 by 15 grid (the grid of
    /// ME_list.keyStr and FullKeyProg.key), 0xff for a code with no key on this board.
    /// </summary>
    public class KeyList
    {
        // {vk, row, col} for each key of the grid that sends a code of its own
        private static readonly byte[,] KEYS = new byte[,]
        {
            { 27, 0, 0 }, { 0x31, 0, 1 }, { 0x32, 0, 2 }, { 0x33, 0, 3 }, { 0x34, 0, 4 }, { 0x35, 0, 5 }, { 0x36, 0, 6 },
            { 0x37, 0, 7 }, { 0x38, 0, 8 }, { 0x39, 0, 9 }, { 0x30, 0, 10 }, { 189, 0, 11 }, { 8, 0, 12 }, { 46, 0, 14 },
            { 9, 1, 0 }, { 0x51, 1, 1 }, { 0x57, 1, 2 }, { 0x45, 1, 3 }, { 0x52, 1, 4 }, { 0x54, 1, 5 }, { 0x59, 1, 6 },
            { 0x55, 1, 7 }, { 0x49, 1, 8 }, { 0x4f, 1, 9 }, { 0x50, 1, 10 }, { 219, 1, 12 }, { 221, 1, 13 }, { 220, 1, 14 },
            { 20, 2, 0 }, { 0x41, 2, 1 }, { 0x53, 2, 2 }, { 0x44, 2, 3 }, { 0x46, 2, 4 }, { 0x47, 2, 5 }, { 0x48, 2, 6 },
            { 0x4a, 2, 7 }, { 0x4b, 2, 8 }, { 0x4c, 2, 9 }, { 186, 2, 10 }, { 222, 2, 11 }, { 13, 2, 13 }, { 36, 2, 14 },
            { 16, 3, 0 }, { 0x5a, 3, 2 }, { 0x58, 3, 3 }, { 0x43, 3, 4 }, { 0x56, 3, 5 }, { 0x42, 3, 6 }, { 0x4e, 3, 7 },
            { 0x4d, 3, 8 }, { 188, 3, 9 }, { 190, 3, 10 }, { 191, 3, 11 }, { 38, 3, 13 }, { 35, 3, 14 },
            { 17, 4, 0 }, { 91, 4, 1 }, { 18, 4, 3 }, { 32, 4, 5 }, { 92, 4, 9 }, { 37, 4, 12 }, { 40, 4, 13 }, { 39, 4, 14 },
        };

        // declared after KEYS: static fields are set in the order they are written
        public static readonly byte[,] VK_TO_INDEX = BuildVkToIndex();

        private static byte[,] BuildVkToIndex()
        {
            byte[,] t = new byte[223, 2];
            for (int i = 0; i < 223; i++) { t[i, 0] = 0xff; t[i, 1] = 0xff; }
            for (int k = 0; k < KEYS.GetLength(0); k++) { t[KEYS[k, 0], 0] = KEYS[k, 1]; t[KEYS[k, 0], 1] = KEYS[k, 2]; }
            return t;
        }

        public static readonly string[,] keyStr = ME_list.keyStr;

        public static readonly string[] mouseStr = new string[]
        {
            "", "鼠标左键", "鼠标右键", "", "鼠标中键", "滚轮上", "滚轮下", "鼠标向上", "鼠标向下", "鼠标向左", "鼠标向右"
        };

        // indexes into mouseStr
        public static byte WHEEL_UP_INDEX = 5;
        public static byte WHEEL_DOWN_INDEX = 6;
        public static byte MOUSE_UP_INDEX = 7;
        public static byte MOUSE_DOWN_INDEX = 8;
        public static byte MOUSE_LEFT_INDEX = 9;
        public static byte MOUSE_RIGHT_INDEX = 10;

        /// <summary>
        /// Enter with the extended flag (0x0100: the keypad Enter) has no key of its own on this
        /// board and maps to the grid's second Enter cell (2, 12).
        /// </summary>
        public static void EnterDetected(int vkCode, ref byte row, ref byte col)
        {
            if ((vkCode & 0xff) == 0x0d && (vkCode & 0x0f00) == 0x0100)
            {
                row = 0x02; col = 0x0c;
            }
        }

        /// <summary>A position on the 15-column grid of FullKeyProg.key.</summary>
        public static bool IsPhyKey(byte appRow, byte appCol)
        {
            return appRow != 0xff && appCol != 0xff && appRow < 6 && appCol < 15;
        }
    }
}
