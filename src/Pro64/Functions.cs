namespace RenraDex.Helpers
{
    /// <summary>
    /// The command names and sub-page Uris Pro64's light pages pass around (`using static` in the view models).
    /// </summary>
    public static class Functions
    {
        public static class Keys
        {
            /// <summary>Loading a page opens it: every page command enum has OPEN, none has INIT.</summary>
            public const string INIT = "OPEN";
            public const string CLOSE = "CLOSE";

            // MixButtom's sub-pages, relative to Keyboard/Pro64/MixButtom.xaml whose Frame hosts them.
            public const string MB_EqPage = "MB_Eq.xaml";
            public const string MB_BreathPage = "MB_Breath.xaml";
            public const string MB_NormallyPage = "MB_Normally.xaml";
            public const string MB_RollPage = "MB_Roll.xaml";
            public const string MB_RipplePage = "MB_Ripple.xaml";
            public const string MB_GradientPage = "MB_Gradient.xaml";
            public const string MB_StreamPage = "MB_Stream.xaml";
            public const string MB_WindPage = "MB_Wind.xaml";
            public const string MB_StarPage = "MB_Star.xaml";
        }
    }
}
