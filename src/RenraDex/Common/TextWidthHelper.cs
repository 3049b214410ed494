/*
 * Measures and cuts strings by a display width in which each UTF-16 code unit with a zero high
 * byte counts 1 and every other code unit counts 2.
 */
using System.Text;

namespace RenraDex.Common
{
    class TextWidthHelper
    {
        /// <summary>
        /// Walks the little-endian UTF-16 bytes: each even (low) byte adds 1, and each non-zero odd
        /// (high) byte adds 1 more. So "Ab" gives 2, a surrogate pair gives 4, and null gives 0.
        /// </summary>
        public static int GetDisplayLength(string str)
        {
            if (str == null)
                return 0;

            byte[] strBit = Encoding.Unicode.GetBytes(str);
            int curTextCount = 0; //计算当前文字数量
            for (int i = 0; i < strBit.GetLength(0); i++)
            {
                if (i % 2 == 0)
                {
                    curTextCount++;
                    continue;
                }
                else
                {
                    if (strBit[i] > 0)
                    {
                        curTextCount++; // "大"字算一个字
                    }
                }
            }
            return curTextCount;
        }

        /// <summary>
        /// Returns the longest prefix whose width stays within the limit; with two wide characters
        /// and a limit of 3, only the first one is returned.
        /// </summary>
        public static string SubStringByDisplayLength(string str, int subStrCountOfZn)
        {
            if (str == null)
                return "";

            byte[] strBit = Encoding.Unicode.GetBytes(str);
            int curTextCount = 0; //计算当前文字数量
            int index = 0;
            for (index = 0; index < strBit.GetLength(0) && curTextCount < subStrCountOfZn; index++)
            {
                if (index % 2 == 0)
                {
                    curTextCount++;
                    continue;
                }
                else
                {
                    if (strBit[index] > 0)
                    {
                        curTextCount++; // "大"字算一个字
                    }
                }
            }//for
            // An odd index means the loop stopped after a low byte. If the high byte is zero, that
            // narrow character is kept; otherwise the straddling character is dropped.
            if (index % 2 == 1)
            {
                // 截取以后 我操作的index正好是"中文"下半身
                // index为start+1就是完整字符向右截取一个字节(截取完整字符的下半身) 不够一个字符需要算上

                if (strBit[index] > 0)
                {
                    index -= 1;//截取剩余一个字节,那么将结尾"腰斩"字符缩回去展示上半身, 丢弃下半身
                }
                else
                {
                    index += 1;//end = 截取完整字符的下半身再 +1个字节
                }
            }
            return System.Text.Encoding.Unicode.GetString(strBit, 0, index);
        }
    }
}
