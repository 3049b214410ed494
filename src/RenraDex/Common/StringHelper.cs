/*
 * Measures and trims strings by display width in UTF-16, where a code unit with a zero high byte
 * counts as one unit and any other code unit counts as two. GetByteLength totals the width.
 * SubByteString runs the same count to cut a string to a width without splitting a two-unit
 * character. A null string gives 0 or an empty string.
 */
using System.Text;

namespace RenraDex.Common
{
    internal class StringHelper
    {
        /// <summary>
        /// 获得字符串长度
        /// </summary>
        /// <param name="src">原始字符串</param>
        /// <returns></returns>
        public static int GetByteLength(string src)
        {
            if (src == null)
            {
                return 0;
            }

            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(src);
            int j = 0;
            for (int i = 0; i < bytes.GetLength(0); i += 1)
            {
                // An even index is a code unit's low byte and always counts; the odd high byte
                // adds a second unit only when it is nonzero.
                if (i % 2 == 0)
                {
                    ++j;
                }
                else if (bytes[i] > 0)
                {
                    ++j;
                }

            }
            return j;
        }

        /// <summary>
        /// 截字符串
        /// </summary>
        /// <param name="src">原始字符串</param>
        /// <param name="num">截取长度</param>
        /// <returns></returns>
        public static string SubByteString(string src, int num)
        {
            if (src == null)
            {
                return "";
            }
            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(src);
            int j = 0;
            int i = 0;
            for (; i < bytes.GetLength(0) && j < num; i += 1)
            {
                if (i % 2 == 0)
                {
                    ++j;
                }
                else if (bytes[i] > 0)
                {
                    ++j;
                }

            }
            // An odd i means the last counted character's high byte sits at i. If that byte is
            // nonzero, the character needs a unit that did not fit, so it is dropped; otherwise i
            // skips the zero byte to keep the character. Example: "a" then U+4E2D with num 2 stops
            // at i 3, steps back to 2 and returns "a".
            if (i % 2 == 1)
            {
                if (bytes[i] > 0)
                {
                    --i;
                }
                else
                {
                    ++i;
                }
            }

            return System.Text.Encoding.Unicode.GetString(bytes, 0, i);
        }
    }
}
