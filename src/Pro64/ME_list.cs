/*
 * Supplies the key names for ME_CustomStep.Name as a fixed grid looked up by row and then column.
 */
namespace RenraDex.Keyboard.Pro64
{
    /// <summary>
    /// Has no instance members; all use goes through the static field.
    /// </summary>
    public class ME_list
    {
        /// <summary>
        /// Five rows of fourteen entries, indexed [row, col], so row must be 0 to 4 and col 0 to 13
        /// or the lookup throws IndexOutOfRangeException. The order is the reverse of MixEnter.key,
        /// which is [14, 5] with the 14-long dimension first, so code moving between the two must
        /// swap the indices. A few cells hold an empty string instead of a looked-up text, and Name
        /// returns that empty string for them. The array is built once, when the type is first
        /// used; readonly stops reassigning the field but not replacing individual cells.
        /// </summary>
        public static readonly string[,] keyStr = new string[5, 14]
        {
            {ObfuscatorRuntime.HiddenStrings.Get(50684),ObfuscatorRuntime.HiddenStrings.Get(19222),ObfuscatorRuntime.HiddenStrings.Get(1086),ObfuscatorRuntime.HiddenStrings.Get(19228),ObfuscatorRuntime.HiddenStrings.Get(4806),ObfuscatorRuntime.HiddenStrings.Get(6026),ObfuscatorRuntime.HiddenStrings.Get(19234),ObfuscatorRuntime.HiddenStrings.Get(19240),ObfuscatorRuntime.HiddenStrings.Get(19246),ObfuscatorRuntime.HiddenStrings.Get(19252),ObfuscatorRuntime.HiddenStrings.Get(4800),ObfuscatorRuntime.HiddenStrings.Get(3516),ObfuscatorRuntime.HiddenStrings.Get(19258),ObfuscatorRuntime.HiddenStrings.Get(19264)},
            {ObfuscatorRuntime.HiddenStrings.Get(19338),ObfuscatorRuntime.HiddenStrings.Get(19348),ObfuscatorRuntime.HiddenStrings.Get(19354),ObfuscatorRuntime.HiddenStrings.Get(19360),ObfuscatorRuntime.HiddenStrings.Get(19366),ObfuscatorRuntime.HiddenStrings.Get(19372),ObfuscatorRuntime.HiddenStrings.Get(19378),ObfuscatorRuntime.HiddenStrings.Get(19384),ObfuscatorRuntime.HiddenStrings.Get(19390),ObfuscatorRuntime.HiddenStrings.Get(19396),ObfuscatorRuntime.HiddenStrings.Get(19402),ObfuscatorRuntime.HiddenStrings.Get(19408),ObfuscatorRuntime.HiddenStrings.Get(19414),ObfuscatorRuntime.HiddenStrings.Get(19420)},
            {ObfuscatorRuntime.HiddenStrings.Get(19496),ObfuscatorRuntime.HiddenStrings.Get(19508),ObfuscatorRuntime.HiddenStrings.Get(19514),ObfuscatorRuntime.HiddenStrings.Get(19520),ObfuscatorRuntime.HiddenStrings.Get(19526),ObfuscatorRuntime.HiddenStrings.Get(19532),ObfuscatorRuntime.HiddenStrings.Get(19538),ObfuscatorRuntime.HiddenStrings.Get(19544),ObfuscatorRuntime.HiddenStrings.Get(19550),ObfuscatorRuntime.HiddenStrings.Get(19556),ObfuscatorRuntime.HiddenStrings.Get(19562),ObfuscatorRuntime.HiddenStrings.Get(19568),"",ObfuscatorRuntime.HiddenStrings.Get(19574)},
            {ObfuscatorRuntime.HiddenStrings.Get(19642),ObfuscatorRuntime.HiddenStrings.Get(19660),ObfuscatorRuntime.HiddenStrings.Get(19666),ObfuscatorRuntime.HiddenStrings.Get(19672),ObfuscatorRuntime.HiddenStrings.Get(19678),ObfuscatorRuntime.HiddenStrings.Get(19684),ObfuscatorRuntime.HiddenStrings.Get(19690),ObfuscatorRuntime.HiddenStrings.Get(19696),ObfuscatorRuntime.HiddenStrings.Get(19702),ObfuscatorRuntime.HiddenStrings.Get(17728),ObfuscatorRuntime.HiddenStrings.Get(19708),ObfuscatorRuntime.HiddenStrings.Get(19714),ObfuscatorRuntime.HiddenStrings.Get(19732),ObfuscatorRuntime.HiddenStrings.Get(19158)},
            {ObfuscatorRuntime.HiddenStrings.Get(19800),ObfuscatorRuntime.HiddenStrings.Get(19816),ObfuscatorRuntime.HiddenStrings.Get(19830),"","",ObfuscatorRuntime.HiddenStrings.Get(19844),"","","",ObfuscatorRuntime.HiddenStrings.Get(19858),ObfuscatorRuntime.HiddenStrings.Get(19888),ObfuscatorRuntime.HiddenStrings.Get(19896),ObfuscatorRuntime.HiddenStrings.Get(19902),ObfuscatorRuntime.HiddenStrings.Get(19908)}
        };
    }
}
