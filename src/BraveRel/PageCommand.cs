namespace RenraDex.Keyboard.BraveRel
{
    /// <summary>
    /// The commands a host page hands its effect pages: open on load, close when the sub-page goes back.
    /// </summary>
    public static class PageCommand
    {
        public const string CPage_Default = "OPEN";
        public const string SUB_EXIT_BACK = "CLOSE";
    }
}
