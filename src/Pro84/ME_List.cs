/*
 * Provides a fixed table of key labels that ME_CustomStep.Name reads to turn a recorded row and
 * column into display text. ME_Normal is a plain holder of four bytes with no behavior.
 */
namespace RenraDex.Keyboard.Pro84
{
    public class ME_list
    {
        /// <summary>
        /// The table has 6 rows of 15 columns. The first index picks the row and the second picks
        /// the column, so keyStr[2, 1] is "A". The last row holds "empty" in every column, and some
        /// cells hold empty strings. A row outside 0-5 or a column outside 0-14 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static readonly string[,] keyStr = new string[,]
        {
            {
                "C-ESC",
                "1/!",
                "2/@",
                "3/#",
                "4/$",
                "5/%",
                "6/^",
                "7/&",
                "8/*",
                "9/(",
                "0/)",
                "-/_",
                "</BS>",
                "</BS>",
                "del"
            },
            {
                "</TAB>",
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
                "</SP>",
                "[/{",
                "]/}",
                "\\\\/|"
            },
            {
                "</Caps>",
                "A",
                "S",
                "D",
                "F",
                "G",
                "H",
                "J",
                "K",
                "L",
                ";/:",
                "'/\"",
                "</en>",
                "</Enter>",
                "home"
            },
            {
                "</SH>",
                "",
                "Z",
                "X",
                "C",
                "V",
                "B",
                "N",
                "M",
                ",/<",
                "./>",
                "///?",
                "</SH>",
                "</↑>",
                "end"
            },
            {
                "LCtrl",
                "Win",
                "</FN0>",
                "</Alt>",
                "",
                "</SP>",
                "",
                "",
                "RAlt",
                "RWin",
                "Rctrl",
                "</FN1>",
                "←",
                "↓",
                "→"
            },
            {
                "empty",
                "empty",
                "empty",
                "empty",
                "empty",
                "empty",
                "empty",
                "empty",
                "empty",
                "empty",
                "empty",
                "empty",
                "empty",
                "empty",
                "empty"
            }
        };
    }

    /// <summary>
    /// Holds one byte named isCustomRGB and three more one-byte fields. Nothing in this class reads
    /// or checks them.
    /// </summary>
    public class ME_Normal
    {
        public byte isCustomRGB;

        public byte r;

        public byte g;

        public byte b;
    }
}
