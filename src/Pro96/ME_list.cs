/*
 * Holds the display labels for keyboard keys as a fixed grid. It turns a recorded key's row and
 * column into a name, which ME_CustomStep.Name reads as keyStr[row, col].
 */
namespace RenraDex.Keyboard.Pro96
{
    public class ME_list
    {
        /// <summary>
        /// Six rows of 18 columns each; empty strings fill the unused positions.
        /// </summary>
        public static readonly string[,] keyStr = {
            { "Esc", "`", "Tab", "Capslock", "Shift", "Ctrl", "F1", "F8", "1", "！", "@", "#", ",", "<", "", "", "", "" },
            { "空格", "Win", "Alt", "F6", "F12", "删除", "pause/break", "Prt sc/sysrg", "Scroll lock", "Home", "↑", "↓", "Insert", "PageUp", "Num", "", "", "" },
            { "Z", "X", "C", "V", "B", "N", "M", "/", ";", "L", ".", ">", ":", "？", "", "", "", "" },
            { "q", "a", "w", "s", "e", "d", "f", "g", "t", "h", "r", "y", "j", "k", "", "", "", "" },
            { "F2","F3","F4","F5","F7","F9","F10","F11","多媒体","回车","Backspace","PageDown","End","←", "", "", "", "" },
            {"→","","7","6","大键盘底灯","方向键","btn1","btn2","btn3","btn4","btn5","btn6", "", "", "", "", "", "" }
        };
    }
}
