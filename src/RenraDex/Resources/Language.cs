namespace RenraDex.Resources
{
    /// <summary>
    /// Names MOON65's music-monitor view models use: the property names they raise changes by,
    /// the sub-page paths (compared as case labels, so const), the page commands and one message.
    /// </summary>
    public class Language
    {
        public const string UI_96 = "BackMode";
        public const string UI_97 = "BackColor";
        public const string UI_98 = "BackStreamSpeed";
        public const string UI_99 = "系统关键文件出错";
        public const string UI_101 = "SpecGain1";
        public const string UI_102 = "SpecGain2";
        public const string UI_103 = "SpecGain3";
        public const string UI_104 = "SpecGain4";
        public const string UI_105 = "SpecGain5";
        public const string UI_106 = "SpecGain6";
        public const string UI_107 = "TTTT";
        public const string UI_108 = "IsNaviEnabled";
        public const string UI_146 = "ScrollTipVisible";
        public const string UI_147 = "MainGain";
        public const string UI_148 = "SpecGain7";
        public const string UI_149 = "SpecGain8";

        public const string MM_EqPage_Path = "Keyboard/MOON65/MM_Eq.xaml";
        public const string MM_CPicPage_Path = "Keyboard/MOON65/MM_CPic.xaml";

        public const string CMD_EQ_OPEN = "OPEN";
        public const string CMD_PAGE_CLOSE = "CLOSE";
    }
}
