/*
 * Measures and cuts strings by display width, where a UTF-16 code unit of 0x100 or more takes 2
 * columns and any other takes 1.
 */
using System.Text;

namespace TextHelpers
{
    class DisplayText
    {
        public static int GetDisplayLength(string str)
        {
            if (str == null)
                return 0;

            byte[] bytes = Encoding.Unicode.GetBytes(str);
            int num = 0;
            for (int i = 0; i < bytes.GetLength(0); i++)
            {
                // Encoding.Unicode is little-endian, so odd indexes are high bytes, each adding a
                // column only when nonzero: "a中" measures 3.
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

        public static string Truncate(string str, int maxlen)
        {
            if (str == null)
                return "";

            byte[] bytes = Encoding.Unicode.GetBytes(str);
            int num = 0;
            int i = 0;
            for (; i < bytes.GetLength(0) && num < maxlen; i++)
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
            // Stopping on an odd index means the limit was hit on a character's low byte. A wide
            // character is then dropped whole and a narrow one kept, so "a中" with maxlen 2 gives
            // "a".
            if (i % 2 == 1)
            {
                if (bytes[i] > 0)
                    i = i - 1;
                else
                    i = i + 1;
            }
            return Encoding.Unicode.GetString(bytes, 0, i);
        }
    }
}
