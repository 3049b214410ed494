/*
 * Provides a static 5-by-4 table of display strings loaded from StringPool. Several of its ids
 * also appear in KeyList.keyStr.
 */
namespace RenraDex.Keyboard.Pro17
{
    public class ME_list
    {
        /// <summary>
        /// Indexed as [row, col]. An empty string marks a cell with no label, for example [1,3],
        /// [3,3] and [4,1].
        /// </summary>
        public static readonly string[,] keyStr =
        {
            {
                StringPool.Get(19888),
                StringPool.Get(19708),
                StringPool.Get(90584),
                StringPool.Get(3516)
            },
            {
                StringPool.Get(19240),
                StringPool.Get(19246),
                StringPool.Get(19252),
            ""
            },
            {
                StringPool.Get(4806),
                StringPool.Get(6026),
                StringPool.Get(19234),
                StringPool.Get(4230)
            },
            {
                StringPool.Get(19222),
                StringPool.Get(1086),
                StringPool.Get(19228),
            ""
            },
            {
                StringPool.Get(4800),
            "",
                StringPool.Get(17728),
                StringPool.Get(19780)
            }
        };
    }
}
