namespace RenraDex.Keyboard.GD64S
{
    /// <summary>
    /// The names the GD64S pages pass around: page commands by name (SYNC_DELAY is the OPEN a page sends
    /// on loading, PAGECMD_CLOSE its CLOSE) and the lighting-ring sub-pages MixCircle opens in its Frame.
    /// </summary>
    public static class RedundanceEnum
    {
        public const string SYNC_DELAY = "OPEN";
        public const string PAGECMD_CLOSE = "CLOSE";
        public const string MC_APM_STREAM_VIEW = "MC_ApmStream.xaml";
        public const string MC_STREAM_VIEW = "MC_Stream.xaml";
        public const string MC_APM_GRADIENT_VIEW = "MC_ApmGradient.xaml";
        public const string MC_BREATH_VIEW = "MC_Breath.xaml";
        public const string MC_GRADIENT_VIEW = "MC_Gradient.xaml";
        public const string MC_STAR_VIEW = "MC_Star.xaml";
        public const string MC_NORMALLY_VIEW = "MC_Normally.xaml";
        public const string MC_BLINK_VIEW = "MC_Blink.xaml";
        public const string MC_APM_REPTILE_VIEW = "MC_ApmReptile.xaml";
    }

    /// <summary>The MixButtom sub-pages' closing command, sent by name.</summary>
    public enum MixButtomSubPageCmd
    {
        CLOSE = 0x1F
    }

    /// <summary>A media key's table (MediaKeyStruct.index): 1 the media table, 2 the consumer table.</summary>
    public enum data_index_enum : byte
    {
        MEDIA_UNIT = 1,
        CNSUMER_UNIT = 2
    }

    /// <summary>Media table codes (MediaKeyStruct.data): low byte of the HID consumer usage.</summary>
    public enum MediaUnitEnum : byte
    {
        mPLAY = 0xB0,
        mPAUSE = 0xB1,
        mFORWARD = 0xB5,
        mBACK = 0xB6,
        mSTOP = 0xB7,
        mMUTE = 0xE2,
        mVOLUME_INC = 0xE9,
        mVOLUME_DEC = 0xEA,
        mMUTE_CALC = 0x92
    }

    /// <summary>Consumer table codes (MediaKeyStruct.data): low byte of the HID application-control usage.</summary>
    public enum ConsumerUnitEnum : byte
    {
        cAC_SEARCH = 0x21,
        cHome = 0x23,
        cAC_BOOKMARKS = 0x2A
    }

    /// <summary>A key's mode byte: 0 plain, 1 programmed (macro), 2 media.</summary>
    public enum KeyModeEnum : byte
    {
        NORMAL = 0,
        PROG = 1,
        MEDIA = 2
    }

    /// <summary>The message texts ProgMode shows; they are hidden strings, so each is a token of its own name.</summary>
    public static class LocalText
    {
        public static class CommonText
        {
            public static string 键值执行 => "#键值执行";
            public static string 键值编程步数过多 => "#键值编程步数过多";
            public static string 提示 => "#提示";
        }
    }
}
