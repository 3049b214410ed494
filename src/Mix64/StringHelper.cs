/*
 * Measures and cuts strings by display width, working on their UTF-16 little-endian bytes: each
 * code unit counts 1, plus 1 more when its high byte is nonzero, so ASCII counts 1 and Chinese
 * characters 2.
 */
using System;
using System.Text;

namespace RenraDex.Keyboard.Mix64
{
    class StringHelper
    {
        /// <summary>
        /// Null gives 0; for example, "a中" gives 3.
        /// </summary>
        public static int Length(String s)
        {
            if (s == null)
                return 0;

            byte[] sarr = System.Text.Encoding.Unicode.GetBytes(s);
            int l = 0;

            for (int i = 0; i < sarr.GetLength(0); i++)
            {
                if (i % 2 == 0)
                    l++;
                else if (sarr[i] > 0)
                    l++;
            }

            return l;
        }
        /// <summary>
        /// Stops once the width reaches length; a wide character that would straddle the limit is
        /// dropped, so SubStr("a中", 2) returns "a".
        /// </summary>
        public static String SubStr(String s, int length)
        {
            if (s == null)
                return "";

            byte[] sarr = System.Text.Encoding.Unicode.GetBytes(s);
            int l = 0, i = 0;

            for (; i < sarr.GetLength(0) && l < length; i++)
            {
                if (i % 2 == 0)
                    l++;
                else if (sarr[i] > 0)
                    l++;
            }

            // An odd i means the loop stopped just after a low byte: a nonzero high byte steps
            // back to drop that character, and a zero one steps forward to keep it whole.
            if (i % 2 == 1)
            {
                if (sarr[i] > 0)
                    i--;
                else
                    i++;
            }
            length = i;
            return System.Text.Encoding.Unicode.GetString(sarr, 0, i);
        }
        public StringHelper()
        {
        }
    }
}
