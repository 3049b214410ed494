/*
 * Measures and cuts strings by a width taken from their UTF-16 little-endian bytes. Each character
 * counts 1 when its high byte is zero and 2 otherwise.
 */
using System.Text;

namespace TextUtils
{
    internal class TextHelper
    {
        /// <summary>
        /// 获取字符串实际字节数
        /// </summary>
        public static int GetByteLength(string text)
        {
            // For example, "a中" encodes as 61 00 2D 4E, which counts 1 + 2 = 3. A null string
            // counts 0.
            if (text == null)
                return 0;

            byte[] numArray = Encoding.Unicode.GetBytes(text);
            int num = 0;
            for (int index = 0; index < numArray.GetLength(0); ++index)
            {
                if (index % 2 == 0)
                    ++num;
                else if ((int)numArray[index] > 0)
                    ++num;
            }
            return num;
        }
        /// <summary>
        /// 按字节截取字符串，编码使用Unicode
        /// </summary>
        public static string SubstringByBytes(string text, int length)
        {
            if (text == null)
                return "";

            byte[] numArray = Encoding.Unicode.GetBytes(text);
            int num = 0;
            int index;
            for (index = 0; index < numArray.GetLength(0) && num < length; ++index)
            {
                if (index % 2 == 0)
                    ++num;
                else if ((int)numArray[index] > 0)
                    ++num;
            }
            // The loop can stop between a character's two bytes. If the high byte is nonzero,
            // keeping it would overrun length, so that character is dropped. If the high byte is
            // zero it adds nothing, so the character is kept. For "a中" with length 2, the result
            // is "a".
            if (index % 2 == 1)
            {
                if ((int)numArray[index] > 0)
                    --index;
                else
                    ++index;
            }
            return Encoding.Unicode.GetString(numArray, 0, index);
        }
    }
}
