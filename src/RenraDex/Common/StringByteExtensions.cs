/*
 * Measures and cuts strings by a width in which each UTF-16 code unit below U+0100 counts one and
 * any other counts two; Song shortens its display text with both.
 */
using System.Text;

namespace RenraDex.Common
{
    static internal class StringByteExtensions
    {
        /// <summary>
        /// 计算字符串的英文字符占用个数
        /// </summary>
        public static int Nbytes(this string s)
        {
            if (s == null) return 0;
            byte[] myByte = System.Text.Encoding.Unicode.GetBytes(s);
            int length = 0;
            // The low byte of each code unit always adds one and the high byte adds one more only
            // when nonzero, so "a中" measures 3.
            for (int i = 0; i < myByte.GetLength(0); i++)
            {
                if (i % 2 == 0)
                {
                    length += 1;
                }
                else
                {
                    if (myByte[i] > 0)
                        length += 1;
                }
            }
            return length;
        }

        /// <summary>
        /// 按英文字符占用个数截取字符串
        /// </summary>
        public static string CutBytes(this string s, int length)
        {
            if (s == null) return "";
            byte[] tBytes = System.Text.Encoding.Unicode.GetBytes(s);
            int l = 0;
            int i;
            for (i = 0; i < tBytes.GetLength(0) && l < length; i++)
            {
                if (i % 2 == 0)
                {
                    l++;
                }
                else
                {
                    if (tBytes[i] > 0)
                        l++;
                }
            }
            // An odd stop means only the low half of a code unit was counted: a nonzero high byte
            // drops that unit, so "中a" cut to 1 gives "", while a zero one is kept by i++.
            if (i % 2 == 1)
            {
                if (tBytes[i] > 0)
                {
                    i--;
                }
                else
                {
                    i++;
                }
            }
            length = i;
            return System.Text.Encoding.Unicode.GetString(tBytes, 0, length);
        }
    }

}
