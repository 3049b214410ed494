namespace RenraDex.Keyboard.BraveRel_Max
{
    /// <summary>
    /// The page commands and sub-page paths the NaviPage hands on. The paths are relative to the NaviPage, whose
    /// Frame shows them; the page files sit beside it under Keyboard/BraveRel_Max.
    /// </summary>
    public static class Consts
    {
        public const string KeyProgWithoutSoftName = "OPEN";
        public const string Close = "SUB_CLOSE";
        public const string CloseCommon = "CLOSE";
        public const string BraveRelMax_MixButtom = "MixButtomPage.xaml";
        public const string BraveRelMax_MixTop = "MixTopPage.xaml";
        public const string BraveRelMax_MixEnter = "MixEnterPage.xaml";
        public const string BraveRelMax_G24ID = "G24IDPage.xaml";
        public const string BraveRelMax_About = "AboutPage.xaml";
    }
}
