namespace RenraDex.Keyboard.SK98
{
    /// <summary>
    /// SK98's string resources that its view models read by name; each text is the one SK87 writes
    /// at the same place.
    /// </summary>
    internal static class SK98Resource
    {
        /// <summary>A macro that takes the keys past their step limit is cleared.</summary>
        internal static string PROG090 => "录入逾长，已清空录入数据";

        internal static string CONFIG026 => "提示";
    }
}
