/*
 * Holds a fixed table of key labels with 5 rows and 15 columns, read as KEY_CHAR_LIST[row,
 * column]. Empty strings mark grid positions that carry no key. The mix-enter grids index the
 * other way round, as [column, row].
 */
namespace RenraDex.Keyboard.MOON65
{
    public class ME_LIST
    {
        public static readonly string[,] KEY_CHAR_LIST = new string[,]{
            {"~`", "1!", "2@", "3#", "4$", "5%", "6^", "7&", "8*", "9(", "0)", "-_", "+=", "BSPACE", "I"},
            {"TAB", "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P", "[{", "]}", "\\|", "PGUP"},
            {"CAPLK", "A", "S", "D", "F", "G", "H", "J", "K", "L", ";:", "'\"", "", "Enter", "PGDN"},
            {"LSHIFT", "", "Z", "X", "C", "V", "B", "N", "M", ",<", ".>", "/?", "", "RSHIFT", "UP"},
            {"LCTRL", "LWIN", "LALT", "", "", "", "SPACE", "", "", "RALT", "FN", "MENU", "Combo","RCTRL", "RIGHT"}
    };
    }
}
