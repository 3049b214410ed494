/*
 * Measures and cuts strings by display width, where a UTF-16 unit whose high byte is zero counts 1
 * and any other unit counts 2.
 */
using System.Text;

namespace RenraDex.Helpers
{
    class StringHelper
    {
        public static int GetLength(string str)
        {
            if (str == null)
            {
                return 0;
            }

            //第一步先把该字符串转换为 Unicode 字节
            byte[] my1 = Encoding.Unicode.GetBytes(str);
            int count = 0;
            // In little-endian UTF-16 each even byte is counted, and each odd high byte is counted
            // only when nonzero. Example: "a中" gives bytes 61 00 2D 4E, so its length is 3.
            for (int i = 0; i < my1.GetLength(0); i++)
            {
                if (i % 2 == 0)
                {
                    count++;
                }
                else
                {
                    if (my1[i] > 0)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// 可指定截取之后的字符串的长度
        /// </summary>
        /// <param name="str"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string SubString(string str, int length)
        {

            if (str == null)
            {
                return "";
            }

            //第一步先把该字符串转换为 Unicode 字节
            byte[] my1 = Encoding.Unicode.GetBytes(str);
            int count = 0;
            int i;
            for (i = 0; i < my1.GetLength(0) && count < length; i++)
            {
                if (i % 2 == 0)
                {
                    count++;
                }
                else
                {
                    if (my1[i] > 0)
                    {
                        count++;
                    }
                }
            }
            // An odd i means the budget ran out just after a unit's low byte. A nonzero high byte
            // marks a wide unit that no longer fits, so it is dropped; otherwise i moves forward
            // to complete that unit. Example: "a中" with length 2 stops at i = 3 and returns "a".
            if (i % 2 == 1)
            {
                if (my1[i] > 0)
                {
                    i = i - 1;
                }
                else
                {
                    i = i + 1;

                }
            }

            return Encoding.Unicode.GetString(my1, 0, i);
        }
    }
}
