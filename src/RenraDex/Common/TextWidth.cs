/*
 * Measures and cuts strings by a display width in which each UTF-16 code unit below U+0100 counts
 * 1 and any other unit counts 2, working on the little-endian bytes from Encoding.Unicode.
 */
using System.Text;

namespace RenraDex.Common
{
    internal class TextWidth
    {
        /// <summary>
        /// Even bytes are low bytes and always count; odd bytes are high bytes and count only when
        /// nonzero. So "a" measures 1, and U+4E2D (bytes 2D 4E) measures 2.
        /// </summary>
        public static int GetWidth(string a)
        {
            if (a == null)
            {
                return 0;
            }
            byte[] bytes = Encoding.Unicode.GetBytes(a);
            int num = 0;
            for (int i = 0; i < bytes.GetLength(0); i++)
            {
                if ((i % 2) == 0)
                {
                    num++;
                }
                else if (bytes[i] > 0)
                {
                    num++;
                }
            }
            return num;
        }

        /// <summary>
        /// Counts bytes the same way until width b is reached, then returns a prefix whose width is
        /// at most b.
        /// </summary>
        public static string Truncate(string a, int b)
        {
            if (a == null)
            {
                return "";
            }
            byte[] bytes = Encoding.Unicode.GetBytes(a);
            int num = 0;
            int index = 0;
            while ((index < bytes.GetLength(0)) && (num < b))
            {
                if ((index % 2) == 0)
                {
                    num++;
                }
                else if (bytes[index] > 0)
                {
                    num++;
                }
                index++;
            }
            // Stopping on an odd index means only the low byte of the current unit was counted. A
            // nonzero high byte marks a wide unit that would exceed b, so it is dropped. Example:
            // "a" followed by U+4E2D with b = 2 stops at index 3 and returns "a".
            if ((index % 2) == 1)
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
