/*
 * Measures and cuts strings by a width in which each UTF-16 code unit below 256 counts 1 and any
 * other counts 2. GetByteLength returns that width. SubString returns the longest prefix that fits
 * a width limit without cutting a character in half.
 */
using System.Text;

namespace TextHelpers
{
    class StringOperator
    {
        public static int GetByteLength(string str)
        {
            if (str == null)
                return 0;
            // UTF-16LE puts the low byte first. The even byte always counts and the odd byte
            // counts only when nonzero, so "a中" measures 3.
            byte[] byte_len = System.Text.Encoding.Unicode.GetBytes(str);
            int len = 0;
            for (int i = 0; i < byte_len.GetLength(0); i++)
            {
                if (i % 2 == 0)
                {
                    len++;
                }
                else
                {
                    if (byte_len[i] > 0)
                        len++;
                }
            }
            return len;
        }
        public static string SubString(string strParam, int SubStrByteLen)
        {
            // A limit of 0 or less also returns an empty string, because the loop never runs.
            if (strParam == null) return "";
            byte[] bt = System.Text.Encoding.Unicode.GetBytes(strParam);
            int i, j;
            for (i = 0, j = 0; i < bt.GetLength(0) && j < SubStrByteLen; i++)
            {
                if (i % 2 == 0)
                {
                    j++;
                }
                else
                {
                    if (bt[i] > 0)
                        j++;
                }
            }
            // An odd i means the limit was reached on a character's first byte. A wide character
            // that would exceed the limit is dropped, and a narrow one is kept. For example, "a中文"
            // with limit 2 returns "a".
            if (i % 2 == 1)
            {
                if (bt[i] > 0)
                    i = i - 1;
                else
                    i = i + 1;
            }
            return System.Text.Encoding.Unicode.GetString(bt, 0, i);
        }
    }
}
