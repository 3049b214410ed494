namespace RenraDex
{
    /// <summary>
    /// Names the IFD68 light pages hand on: LOAD_CONFIG is the page command a page sends when it loads
    /// (parsed into its *PageCmd), NORMALLY_RGB the property the colour setter raises.
    /// </summary>
    public static class IFD68CMD
    {
        public const string LOAD_CONFIG = "OPEN";
        public const string NORMALLY_RGB = "NormallyColor";
    }
}
