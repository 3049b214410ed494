/*
 * Measures and cuts strings by display width over their UTF-16 little-endian bytes. A code unit
 * whose high byte is zero counts as one unit, and any other counts as two.
 */
using System.Text;

namespace RenraDex.Common
{
    internal class TextHelper
    {
        // counts ASCII characters as one unit and wide characters as two
        public static int GetDisplayLength(string text)
        {
            if (text == null)
            {
                return 0;
            }

            byte[] bytes = Encoding.Unicode.GetBytes(text);
            int length = 0;
            for (int i = 0; i < bytes.GetLength(0); i++)
            {
                if (i % 2 == 0)
                {
                    length++;
                }
                else if (bytes[i] > 0)
                {
                    length++;
                }
            }
            return length;
        }

        /// <summary>
        /// Returns the longest prefix of at most length units; null gives an empty string.
        /// </summary>
        public static string Truncate(string text, int length)
        {
            if (text == null)
            {
                return "";
            }

            byte[] bytes = Encoding.Unicode.GetBytes(text);
            int count = 0;
            int index = 0;
            for (; index < bytes.GetLength(0) && count < length; index++)
            {
                if (index % 2 == 0)
                {
                    count++;
                }
                else if (bytes[index] > 0)
                {
                    count++;
                }
            }

            // An odd index means the loop stopped after counting only the low byte of a code unit.
            // A wide unit is then dropped: "中中" with length 3 stops at byte 3 and backs up to byte
            // 2, returning "中". A narrow unit is included whole.
            if (index % 2 == 1)
            {
                if (bytes[index] > 0)
                {
                    index--;
                }
                else
                {
                    index++;
                }
            }

            return Encoding.Unicode.GetString(bytes, 0, index);
        }
    }
}
