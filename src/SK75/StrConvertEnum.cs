namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Page-command names the MixButtom effect pages pass to their own PageCmd on load (parsed back to the page's enum).
    /// </summary>
    public static class StrConvertEnum
    {
        public const string MB_ASSOCIATE_OPEN = nameof(MB_AssociatePageCmd.OPEN);
        public const string MB_BLINK_OPEN = nameof(MB_BlinkPageCmd.OPEN);
        public const string MB_BREATH_OPEN = nameof(MB_BreathPageCmd.OPEN);
        public const string MB_BUMP_OPEN = nameof(MB_BumpPageCmd.OPEN);
        public const string MB_CROSS_OPEN = nameof(MB_CrossPageCmd.OPEN);
    }
}
