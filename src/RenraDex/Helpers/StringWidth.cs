/*
 * Measures and cuts strings by display width. Each UTF-16 code unit counts one, plus one more when
 * its high byte is non-zero, so U+0000 to U+00FF count 1 and other units count 2.
 */
using System.Text;

namespace RenraDex.Helpers
{
    class StringWidth
    {
        public static int GetWidth(string text)
        {
            if (text == null)
            {
                return 0;
            }
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            int num = 0;
            for (int i = 0; i < bytes.GetLength(0); i++)
            {
                if (i % 2 == 0)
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
        /// Stops once the width is reached. If it stopped between a unit's two bytes, a wide unit
        /// is dropped and a narrow one is kept: width 3 on "ab" plus U+4E2D gives "ab", and on
        /// "abc" gives "abc". Null gives an empty string.
        /// </summary>
        public static string Truncate(string text, int width)
        {
            if (text == null)
            {
                return "";
            }
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            int num = 0;
            int i;
            for (i = 0; i < bytes.GetLength(0) && num < width; i++)
            {
                if (i % 2 == 0)
                {
                    num++;
                }
                else if (bytes[i] > 0)
                {
                    num++;
                }
            }
            if (i % 2 == 1)
            {
                if (bytes[i] > 0)
                {
                    i--;
                }
                else
                {
                    i++;
                }
            }
            return Encoding.Unicode.GetString(bytes, 0, i);
        }
    }
}
