/*
 * Measures and cuts strings by display width. Each UTF-16 code unit counts 1, plus 1 more when its
 * high byte is nonzero, so "A" is 1 wide and U+4E2D is 2 wide. A null string has width 0.
 */
using System.Text;

namespace RenraDex.Common
{
    internal class DisplayWidth
    {
        public static int GetWidth(string text)
        {
            if (text == null)
            {
                return 0;
            }
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            int width = 0;
            for (int i = 0; i < bytes.GetLength(0); i++)
            {
                if (i % 2 == 0)
                {
                    width++;
                }
                else if (bytes[i] > 0)
                {
                    width++;
                }
            }
            return width;
        }

        /// <summary>
        /// Walks the UTF-16LE bytes until maxWidth is reached. If it stops just after the low byte
        /// of a 2-wide unit, it steps back to drop that unit; otherwise it steps forward to keep
        /// the zero high byte. For example, "ab" followed by U+4E2D with maxWidth 3 stops at index
        /// 5, where bytes[5] is 0x4E, so it returns "ab".
        /// </summary>
        public static string Truncate(string text, int maxWidth)
        {
            if (text == null)
            {
                return "";
            }
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            int width = 0;
            int index = 0;
            for (; index < bytes.GetLength(0) && width < maxWidth; index++)
            {
                if (index % 2 == 0)
                {
                    width++;
                }
                else if (bytes[index] > 0)
                {
                    width++;
                }
            }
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
