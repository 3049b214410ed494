namespace RenraDex.Effects
{
    /// <summary>
    /// The tip texts of the MixButtom page; MixButtomViewModel raises their change by name when it
    /// switches navigation or the scroll tip.
    /// </summary>
    public static class StaticResourceNs
    {
        public static string light_txt { get; set; }
        public static string scroll_txt1 { get; set; }
    }
}
