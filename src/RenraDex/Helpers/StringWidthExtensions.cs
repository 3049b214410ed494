/*
 * Measures and cuts strings by display width, reading each UTF-16 code unit as two little-endian
 * bytes: a unit whose high byte is zero counts 1, and any other unit counts 2.
 */
using System.Text;

namespace RenraDex.Helpers
{
    internal static class StringWidthExtensions
    {
        //按显示宽度计数：宽字符计2，窄字符计1
        public static int GetCharCount(this string str)
        {
            if (str == null)
            {
                return 0;
            }
            byte[] bytes = Encoding.Unicode.GetBytes(str);
            int count = 0;
            // Even indexes are low bytes and always count 1, while an odd high byte adds 1 only
            // when it is nonzero. Example: "a中" gives bytes 61 00 2D 4E, so the count is 1+0+1+1 =
            // 3.
            for (int i = 0; i < bytes.GetLength(0); i++)
            {
                if (i % 2 == 0)
                {
                    count++;
                }
                else if (bytes[i] > 0)
                {
                    count++;
                }
            }
            return count;
        }

        public static string GetSubString(this string str, int length)
        {
            if (str == null)
            {
                return "";
            }
            byte[] bytes = Encoding.Unicode.GetBytes(str);
            int count = 0;
            int i = 0;
            for (; i < bytes.GetLength(0) && count < length; i++)
            {
                if (i % 2 == 0)
                {
                    count++;
                }
                else if (bytes[i] > 0)
                {
                    count++;
                }
            }
            // Stopping on an odd index means the high byte of the last counted unit is still
            // unread. A wide unit is dropped (i--) and a narrow one is kept (i++). Example: "a中"
            // with length 2 stops at i=3, and bytes[3] is nonzero, so only "a" is returned.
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
