/*
 * A static lookup table of display names for a grid of 5 rows by 14 columns, indexed [row,
 * column]. The first row holds Esc, shifted symbols and BackSpace, the middle rows hold letters
 * and punctuation, and the last row holds modifiers, Space and arrows. Empty strings mark
 * positions that have no key. ME_CustomStep.Name reads it with a step's row and column, and the
 * constructor does nothing, so all use goes through the static field.
 */
namespace RenraDex.Keyboard.M64F
{
    public class ME_list
    {
        public ME_list() {
        }
        /// <summary>
        /// Indices must stay within 0 to 4 and 0 to 13; for example, [1, 1] is "Q" and [4, 5] is
        /// "Space".
        /// </summary>
        public static readonly string[,] keyStr = new string[,]{
        {
                "Esc",
                "!",
                "@",
                "#",
                "$",
                "%",
                "^",
                "&",
                "*",
                "(",
                ")",
                "-",
                "=",
                "BackSpace"},
        {
                "Tab",
                "Q",
                "W",
                "E",
                "R",
                "T",
                "Y",
                "U",
                "I",
                "O",
                "P",
                "[",
                "]",
                "\\"},
        {
                "CapsLock",
                "A",
                "S",
                "D",
                "F",
                "G",
                "H",
                "J",
                "K",
                "L",
                "",
                ":",
                "",
                "Enter"},
        {
                "Shift",
                "Z",
                "X",
                "C",
                "V",
                "B",
                "N",
                "M",
                "<",
                ">",
                "?",
                "Shift",
                "↑",
                "PageUp"},
        {
                "Ctrl",
                "Win",
                "Alt",
                "",
                "",
                "Space",
                "",
                "",
                "",
                "Alt",
                "Fn",
                "Ctrl",
                "←",
                "↓"},
        };
    }
}
