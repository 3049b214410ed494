using System.Windows.Input;

namespace RenraDex.Keyboard.MixSe64;

public class KeyList
{
    /// <summary>
    /// Indexed by virtual-key code (0 to 0xDF), each entry is {row, col} into keyStr; {0xff, 0xff}
    /// means the code has no key. Insertions or deletions shift every later code, so entries must
    /// stay in code order.
    /// </summary>
    public static readonly byte[,] VK_TO_INDEX =
    {
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 1, 13 },
        { 2, 0 },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 3, 13 },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0, 16 },
        { 3, 0 },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 1, 0 },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 5, 5 },
        { 1, 16 },
        { 2, 16 },
        { 2, 15 },
        { 1, 15 },
        { 5, 11 },
        { 4, 12 },
        { 5, 13 },
        { 5, 12 },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0, 14 },
        { 1, 14 },
        { 4, 13 },
        { 0xff, 0xff },
        { 1, 10 },
        { 1, 1 },
        { 1, 2 },
        { 1, 3 },
        { 1, 4 },
        { 1, 5 },
        { 1, 6 },
        { 1, 7 },
        { 1, 8 },
        { 1, 9 },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 3, 1 },
        { 4, 5 },
        { 4, 3 },
        { 3, 3 },
        { 2, 3 },
        { 3, 4 },
        { 3, 5 },
        { 3, 6 },
        { 2, 8 },
        { 3, 7 },
        { 3, 8 },
        { 3, 9 },
        { 4, 7 },
        { 4, 6 },
        { 2, 9 },
        { 2, 10 },
        { 2, 1 },
        { 2, 4 },
        { 3, 2 },
        { 2, 5 },
        { 2, 7 },
        { 4, 4 },
        { 2, 2 },
        { 4, 2 },
        { 2, 6 },
        { 4, 1 }, //KEY_Z
        { 5, 1 },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 5, 17 },
        { 4, 17 },
        { 4, 18 },
        { 4, 19 },
        { 3, 17 },
        { 3, 18 },
        { 3, 19 },
        { 2, 17 },
        { 2, 18 },
        { 2, 19 },
        { 1, 19 },
        { 2, 20 },
        { 4, 20 },
        { 1, 20 },
        { 5, 19 },
        { 1, 18 },
        { 0, 2 },
        { 0, 3 },
        { 0, 4 },
        { 0, 5 },
        { 0, 6 },
        { 0, 7 },
        { 0, 8 },
        { 0, 9 },
        { 0, 10 },
        { 0, 11 },
        { 0, 12 },
        { 0, 13 },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 1, 17 },
        { 0, 15 },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 4, 0 },
        { 4, 11 },
        { 5, 0 },
        { 5, 10 },
        { 5, 2 },
        { 5, 9 },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 3, 10 },
        { 1, 12 },
        { 4, 8 },
        { 1, 11 },
        { 4, 9 },
        { 4, 10 },
        { 0, 0 },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 0xff, 0xff },
        { 2, 11 },
        { 2, 13 },
        { 2, 12 },
        { 3, 11 },
    };

    /// <summary>
    /// 发送针对应用程序的index
    /// 应用程序识别的index，跟字符串所对应
    /// (EN) Index recognized by the sending program, where the index corresponds with the string
    /// </summary>
    public static readonly string[,] keyStr = new string[,]
    {
        { "`", "", "F1", "F2", "F3", "F4", "F5", "F6", "F7", "F8", "F9", "F10", "F11", "F12", "PRINT", "SCROLL\nLOCK", "PAUSE", "", "", "", "" },
        { "ESC", "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "-", "=", "Backspace", "Insert", "Home", "Page\nUp", "NUM\nLOCK", "/", "*", "-" },
        { "Tab", "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P", "[", "]", "\\", "Delete", "END", "Page\nDown", "7\nHOME", "8\n ↑ ", "9\n Page\n Up", "+" },
        { "Caps\nLock", "A", "S", "D", "F", "G", "H", "J", "K", "L", ";", "'", "", "Enter", "", "", "", "4\n ←", "5", "6\n →", "" },
        { "Shift", "Z", "X", "C", "V", "B", "N", "M", ",", ".", "/", "Shift", "↑", "Delete", "", "↑", "", "1\n End", "2\n ↓", "3\n Page\n Down", "Enter" },
        { "Ctrl", "Win", "Alt", "", "", "Space", "", "", "", "Alt", "Ctrl", "←", "↓", "→", "←", "↓", "→", "0\n Ins", "", ".\nDel", "" },
    };

    /// <summary>
    /// 发送针对应用程序的鼠标index
    /// 应用程序识别的鼠标index，跟字符串所对应
    /// (EN) An index recognized by the sending program for the mouse. The index corresponds with the string
    /// </summary>
    public static readonly string[] mouseStr = {
        "", "Left\n Click", "Right\n Click", "", "Middle",
        "Scroll\n Up", "Scroll\n Down", "Mouse\n Move Up", "Mouse\n Move Down",
        "Mouse\n Move Left", "Mouse Move\n Right"
    };
    /// <summary>
    /// 滚轮上滚对应的索引
    /// 滚轮上滚对应的索引
    /// (EN) Scroll wheel up correspond with the index
    /// </summary>
    public static byte WHEEL_UP_INDEX = 5;
    /// <summary>
    /// 滚轮下滚对应的索引
    /// 滚轮下滚对应的索引
    /// (EN) Scroll wheel down correspond with the index
    /// </summary>
    public static byte WHEEL_DOWN_INDEX = 6;
    /// <summary>
    /// 鼠标运动向上对应的索引
    /// 鼠标运动向上对应的索引
    /// (EN) Mouse move up correspond with the index
    /// </summary>
    public static byte MOUSE_UP_INDEX = 7;
    /// <summary>
    /// 鼠标运动向下对应的索引
    /// 鼠标运动向下对应的索引
    /// (EN) Mouse move down correspond with the index
    /// </summary>
    public static byte MOUSE_DOWN_INDEX = 8;
    /// <summary>
    /// 鼠标运动向左对应的索引
    /// 鼠标运动向左对应的索引
    /// (EN) Mouse move left correspond with the index
    /// </summary>
    public static byte MOUSE_LEFT_INDEX = 9;
    /// <summary>
    /// 鼠标运动向右对应的索引
    /// 鼠标运动向右对应的索引
    /// (EN) Mouse move right correspond with the index
    /// </summary>
    public static byte MOUSE_RIGHT_INDEX = 10;
    /// <summary>
    /// 多媒体列表
    /// 多媒体列表
    /// (EN) Multimedia list
    /// </summary>
    public static readonly string[,] mediaStr = new string[,]
    {
        {"play/pause","mute","vol-","vol+","Myself","mail","WWW","Calculate"},
        {"","stop","last","next","","","",""}
    };

    /// <summary>
    /// Fourteen values, each a single set bit except 256 and 4 which are also single bits; keep the
    /// order and count in step with whatever indexes this list, since entries are read by position.
    /// </summary>
    /// <summary>
    /// The program value the combo key page's tip compares a key event with; no table in the tree gives FN's
    /// number, so it is the list's first.
    /// </summary>
    public enum ProgValueList : byte
    {
        FN
    }

    public static uint[] ScanValueList = new uint[]
    {
        256,4,536870912,1,4096,8192,4194304,
        33554432,16777216,67108864,268435456,262144,131072,32768
    };

    /// <summary>
    /// An Enter code (low byte 13) whose second byte is 0x100 is sent to row 4, col 20, the "Enter"
    /// label at the end of keyStr row 4; row and col are left unchanged for every other code.
    /// </summary>
    public static void EnterDetected(int vkCode, ref byte row, ref byte col)
    {
        // The 0xf00 mask checks only bits 8 to 11, so a code such as 0x10D matches but plain 13
        // does not.
        if (((vkCode & 255) == 13) && ((vkCode & 0xf00) == 0x100))
        {
            row = 4;
            col = 20;
        }
    }

    /// <summary>
    /// 255 in either coordinate is the VK_TO_INDEX marker for an unmapped code, so it is rejected
    /// before the range test.
    /// </summary>
    public static bool IsPhyKey(byte appRow, byte appCol)
    {
        if (appCol == 255 || appRow == 255)
        {
            return false;
        }
        else
        {
            // Only app rows 1 and up with columns 0 to 13 count as physical, which matches
            // FullKeyProg's default 5 by 14 grid once row 0 of keyStr is dropped.
            if (appRow >= 1 && appCol <= 13)
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// App row 1 becomes physical row 0, because keyStr row 0 has no physical counterpart; the
    /// column is the same in both spaces. Call it only after IsPhyKey, or row 0 wraps to 255.
    /// </summary>
    public static void AppToPhyIndex(ref byte appRow, ref byte appCol)
    {
        appRow -= 1;
    }
    /// <summary>
    /// Inverse of AppToPhyIndex: physical row 0 goes back to keyStr row 1 and the column stays as
    /// it is.
    /// </summary>
    public static void PhyToAppIndex(ref byte appRow, ref byte appCol)
    {
        appRow += 1;
    }
}
