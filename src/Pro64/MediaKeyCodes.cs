namespace RenraDex.Keyboard.Pro64
{
    /// <summary>Report ID of the key-programming reports (HEAD_CMD.MASTER_PROC).</summary>
    public enum DevRptID : byte
    {
        OTHER_DATA1 = 0x08,
    }

    /// <summary>The MASTER_CMD byte of a key report: a key's setting, and the layer keys (MASTER_CMD.KEY_LAYER).</summary>
    public enum CMD : byte
    {
        SETPROG = 0x03,
        SET_LAYER_KEY = 0x0c,
    }

    /// <summary>KeyStruct.mode, as FullKeyProgViewModel reads it: 0 a remapped key, 1 a macro, 2 a media key.</summary>
    public enum KeyMode : byte
    {
        MOD = 0,
        PROG = 1,
        MEDIA = 2,
    }

    /// <summary>MediaKeyStruct.index: the report byte a media key writes (1 volume and media, 2 browser).</summary>
    public enum CKCodeIndex : byte
    {
        VOLUME = 1,
        BROWSER = 2,
    }

    /// <summary>The bit a media key sets in the volume/media byte.</summary>
    public static class VOLUME_CONTROLS
    {
        public const byte NO_EVENT = 0x00;
        public const byte VOLUME_UP = 0x01;
        public const byte VOLUME_MUTE = 0x02;
        public const byte VOLUME_DOWN = 0x04;
        public const byte MEDIA_NEXT = 0x08;
        public const byte MEDIA_PREV = 0x10;
        public const byte MEDIA_STOP = 0x20;
        public const byte MEDIA_PLAY_PAUSE = 0x40;
        public const byte MEDIA_SELECT = 0x80;
    }

    /// <summary>The bit a browser key sets in the browser byte.</summary>
    public static class BROWSER
    {
        public const byte REFRESH = 0x02;
        public const byte SEARCH = 0x04;
        public const byte HOMEPAGE = 0x08;
    }
}
