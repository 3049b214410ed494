namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// The macro (PROG) constants the key pages share with the keyboard's firmware: a step is a key
    /// (type 0) or mouse click (type 1), pressed (1) or released (0); one step travels per
    /// 08 04 row, 8 bytes a step; the roll delay is clamped to 1..6000; a key in mode 1 runs a macro.
    /// </summary>
    public static class MCU
    {
        public const int MAX_PROG_STEP = 600;
        public const byte T_CLICK_KEY = 0;
        public const byte T_CLICK_MOUSE = 1;
        public const byte PROG_UP = 0;
        public const byte PROG_DOWN = 1;
        public const byte IS_ROLL_MODE_NOT_USED = 0;
        public const byte IS_ROLL_MODE_TICK = 1;
        public const byte PROG_TOGHETHER_MODE = 0;
        public const byte PROG_SEPERATE_MODE = 1;
        public const ushort PROG_ROLL_MIN = 1;
        public const ushort PROG_ROLL_MAX = 6000;
        public const byte FULL_KEY_PROG_MODE_MACRO = 1;
        public const byte CMD_PROG_MODE = 3;
        public const int PROG_DATA_LEN = 8;
        public const int PROG_ONE_TRANS = 1;
        public const int ONE_STEP_BACKUP = 8;
    }

    public static class InfoParse
    {
        public const int INVALID_CONN_INDEX = -1;
    }

    /// <summary>
    /// The command a key page sends itself on load: OPEN (0x10) of KeyLayerPageCmd and MediaModePageCmd.
    /// </summary>
    public static class LT_NotchPod
    {
        public static readonly string PG_KEY_LAYER_OPEN = ((int)KeyLayerPageCmd.OPEN).ToString();
    }

    public enum MODKEY_TYPE
    {
        KEY = 0,
        MOUSE = 1,
    }

    public enum MODKEY_CONTROL
    {
        RELEASE = 0,
        PRESS = 1,
    }

    /// <summary>
    /// The mouseStr caption of a pointer move: X > 0 right, X &lt; 0 left, Y > 0 down, Y &lt; 0 up
    /// (the values ModModeViewModel writes for KeyList's MOUSE_*_INDEX).
    /// </summary>
    public enum MouseWheelIndex
    {
        Y_DOWN = 7,
        Y_UP = 8,
        X_DOWN = 9,
        X_UP = 10,
    }

    /// <summary>
    /// A media key's report group (MediaKey.index) and usage bit (MediaKey.data), the values the
    /// key page (MediaModeViewModel) writes for the same twelve choices.
    /// </summary>
    public enum MEDIA_INDEX
    {
        Consumer = 1,
        System = 2,
    }

    public enum Consumer_Type
    {
        CC_MY_COMPUTER = 0,
        CC_PLAY_PAUSE = 1,
        CC_CALCULATOR = 2,
        CC_EMAIL = 4,
        CC_STOP = 8,
        CC_MUTE = 16,
        CC_VOLUME_UP = 32,
        CC_VOLUME_DOWN = 64,
        CC_SEARCH = 128,
    }

    public enum HidCode_System
    {
        LOGOFF = 2,
        PD = 4,
        REST = 8,
    }
}
