/*
 * Measures and cuts strings by display width, counting a character as 1 when its UTF-16 code unit
 * is below 256 and as 2 otherwise.
 */
using System.Text;

namespace RenraDex.Util.WStr
{
    internal class Util
    {
        /// <summary>
        /// Each char gives two little-endian bytes. The low byte always counts and a nonzero high
        /// byte adds one, so "a中" measures 3; null gives 0.
        /// </summary>
        public static int ChineseLength(string str)
        {
            if (str == null)
                return 0;
            byte[] bts = Encoding.Unicode.GetBytes(str);
            int cnt = 0;
            for (int i = 0; i < bts.GetLength(0); i++)
            {
                if (i % 2 == 0)
                {
                    cnt++;
                }
                else if (bts[i] > 0)
                {
                    cnt++;
                }
            }
            return cnt;
        }

        public static string SubString(string str, int subLen)
        {
            if (str == null)
                return "";
            byte[] bts = Encoding.Unicode.GetBytes(str);
            int cnt = 0;
            int i = 0;
            for (; i < bts.GetLength(0)&&cnt<subLen; i++)
            {
                if (i % 2 == 0)
                {
                    cnt++;
                }
                else if (bts[i] > 0)
                {
                    cnt++;
                }
            }
            // An odd index means the limit fell between a char's two bytes. A wide char that would
            // exceed subLen is dropped, so "中中" with subLen 3 returns "中", while a narrow char is
            // kept whole.
            if (i % 2 == 1)
            {
                if (bts[i] > 0)
                    i--;
                else
                    i++;
            }
            subLen = i;
            return Encoding.Unicode.GetString(bts, 0, i);
        }
    }
}
