namespace RenraDex.Keyboard.MOON65
{
    /// <summary>
    /// Page command names the view models hand to PageCmd. Every page enum of the model has an
    /// OPEN member and none an INIT one: a page is initialised by opening it.
    /// </summary>
    public static class GlobalValue
    {
        public const string PAGE_CMD_OPEN = nameof(mb_page_cmd.OPEN);
        public const string PAGE_CMD_INIT = nameof(mb_page_cmd.OPEN);
    }
}
