namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// The page commands and effect pages MixButtomViewModel (and the MB/MC pages that open with
    /// Define.OPEN) name: the commands are the names of their PageCmd enums; each effect page sits
    /// under Subpage/MixButtom beside the MixCircle pages (Keyboard/U87/Subpage/MixCircle/...).
    /// </summary>
    public static class Define
    {
        public const string OPEN = "OPEN";
        public const string SUB_CLOSE = "CLOSE";
        public const string MB_EqPage = "Keyboard/U87/Subpage/MixButtom/MB_Eq.xaml";
        public const string MB_BreathPage = "Keyboard/U87/Subpage/MixButtom/MB_Breath.xaml";
        public const string MB_NormallyPage = "Keyboard/U87/Subpage/MixButtom/MB_Normally.xaml";
        public const string MB_RollPage = "Keyboard/U87/Subpage/MixButtom/MB_Roll.xaml";
        public const string MB_RipplePage = "Keyboard/U87/Subpage/MixButtom/MB_Ripple.xaml";
        public const string MB_GradientPage = "Keyboard/U87/Subpage/MixButtom/MB_Gradient.xaml";
        public const string MB_StreamPage = "Keyboard/U87/Subpage/MixButtom/MB_Stream.xaml";
        public const string MB_StarPage = "Keyboard/U87/Subpage/MixButtom/MB_Star.xaml";
        public const string MB_WindPage = "Keyboard/U87/Subpage/MixButtom/MB_Wind.xaml";
        public const string MB_WavePage = "Keyboard/U87/Subpage/MixButtom/MB_Wave.xaml";
        public const string MB_LadderPage = "Keyboard/U87/Subpage/MixButtom/MB_Ladder.xaml";
        public const string MB_RainPage = "Keyboard/U87/Subpage/MixButtom/MB_Rain.xaml";
        public const string MB_AssociatePage = "Keyboard/U87/Subpage/MixButtom/MB_Associate.xaml";
        public const string MB_CrossPage = "Keyboard/U87/Subpage/MixButtom/MB_Cross.xaml";
        public const string MB_BumpPage = "Keyboard/U87/Subpage/MixButtom/MB_Bump.xaml";
        public const string MB_WvPage = "Keyboard/U87/Subpage/MixButtom/MB_Wv.xaml";
        public const string MB_RotationPage = "Keyboard/U87/Subpage/MixButtom/MB_Rotation.xaml";
        public const string MB_BlinkPage = "Keyboard/U87/Subpage/MixButtom/MB_Blink.xaml";
        public const string MB_DonutPage = "Keyboard/U87/Subpage/MixButtom/MB_Donut.xaml";
        public const string MB_LovePage = "Keyboard/U87/Subpage/MixButtom/MB_Love.xaml";
        public const string MB_MobaPage = "Keyboard/U87/Subpage/MixButtom/MB_Moba.xaml";
        public const string MB_FpsPage = "Keyboard/U87/Subpage/MixButtom/MB_Fps.xaml";
        public const string MB_HelixPage = "Keyboard/U87/Subpage/MixButtom/MB_Helix.xaml";
    }

    /// <summary>Combo-key mod action kinds (ModKey.type): a key, or a mouse action (ComboKey.CMDText).</summary>
    public enum MOD_TYPE
    {
        KEY = 0,
        MOUSE = 1,
    }

    /// <summary>Combo-key mod modes (ModKey.mode): 1 a plain key action, 2 repeat with interval (ModModeViewModel).</summary>
    public enum MOD_MODE
    {
        NORMAL = 1,
        HOT = 2,
    }

    /// <summary>A combo key's is_actived byte (ComboKey: 1 in use, 0 free).</summary>
    public enum KEY_ACTIVED
    {
        ACTIVE = 1,
    }
}
