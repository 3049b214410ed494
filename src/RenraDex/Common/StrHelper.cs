/*
 * Measures and cuts strings by a width in which a UTF-16 code unit with a zero high byte counts 1
 * and any other counts 2. StrLen gives the width of a whole string, and LeftStr gives the longest
 * prefix that fits a width. Both read the little-endian bytes from Encoding.Unicode.
 */
using System.Text;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Threading;





namespace RenraDex.Common
{
    class StrHelper
    {
        public static int StrLen(string str)
        {
            if (str == null)
                return 0;
            byte[] ssra = Encoding.Unicode.GetBytes(str);
            int tcLen = 0;
            // Even indexes are low bytes and always count; odd ones are high bytes and count only
            // when nonzero, so "a中" (61 00 2D 4E) measures 3.
            for (int i = 0; i < ssra.GetLength(0); i++)
            {
                if (i % 2 == 0)
                    tcLen++;
                else if (ssra[i] > 0)
                    tcLen++;
            }
            return tcLen;
        }
        public static string LeftStr(string str, int len)
        {
            if (str == null)
                return "";
            byte[] ssra = Encoding.Unicode.GetBytes(str);
            int tcLen = 0;
            int idx = 0;
            while (idx < ssra.GetLength(0) && tcLen < len)
            {
                if (idx % 2 == 0)
                {
                    tcLen++;
                }
                else
                {
                    if (ssra[idx] > 0)
                    {
                        tcLen++;
                    }
                }
                idx++;
            }
            // An odd idx means the loop stopped after a low byte. A nonzero high byte marks a
            // 2-unit character that would overflow, so it is dropped; otherwise the character is
            // kept whole. For example, "a中" with len 2 gives "a".
            if (idx % 2 == 1)
            {
                if (ssra[idx] > 0)
                    idx--;
                else
                    idx++;
            }
            len = idx;

            return Encoding.Unicode.GetString(ssra, 0, idx);
        }

    }
}
