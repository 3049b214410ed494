/*
 * Measures and trims strings by display width. Each UTF-16 unit counts 1, plus 1 more when its
 * high byte is nonzero.
 */
using System.Text;

namespace RenraDex.Utility
{
    internal class DisplayText
    {
        public static int GetWidth(string source)
        {
            if (source == null) { return 0; }
            byte[] result = Encoding.Unicode.GetBytes(source);
            int r = 0;
            for (int i = 0; i < result.GetLength(0); i++)
            {
                if (i % 2 == 0) { r++; continue; }
                if (result[i] > 0) { r++; continue; }
            }
            return r;
        }

        public static string Cut(string source, int length)
        {
            // Null gives an empty string here, while GetWidth gives 0 for null.
            if (source == null) { return ""; }
            byte[] result = Encoding.Unicode.GetBytes(source);
            int r = 0, i = 0;
            for (; i < result.GetLength(0) && r < length; i++)
            {
                if (i % 2 == 0) { r++; continue; }
                if (result[i] > 0) { r++; continue; }
            }
            // An odd i means the loop stopped after a unit's low byte. If that unit's high byte is
            // nonzero, the wide unit is dropped; otherwise it is kept. For example, 29 ASCII
            // letters followed by a CJK character, cut at 30, returns just the 29 letters.
            if (i % 2 == 1)
            {
                if (result[i] > 0) { i--; }
                else { i++; }
            }
            return Encoding.Unicode.GetString(result, 0, i);
        }
    }
}
