namespace RenraDex.Keyboard.SK108
{
    // The small code sets SK108's view models name: a macro step's source (ProgType) and key state
    // (ProgStatus, down 1 / up 0 as the rows carry them), a key's function (KeyFuncMode, KEY_MODE_T of
    // KeyStruct) and its mod kind (ModTypes), the click type a page queues (KeyMsgType), the MixEnter key rows
    // (HID_BufferSendReportCmdMode / MixEnterSetCmdMode / MixEnterMixSetCmdMode) and the key-file filter.
    public enum ProgType { KEYBOARD = 0, MOUSE = 1 }

    public enum ProgStatus { UP = 0, DOWN = 1 }

    public enum KeyFuncMode { MOD = 0, PROG = 1, MEDIA = 2 }

    public enum ModTypes { NORMAL = 0, CHANGE = 1, HOT = 2 }

    public enum KeyMsgType { NORMAL = 0 }

    // A MixEnter key row as ME_INDEX lays it out and ME_CustomViewModel sends it: packet head 8, MASTER_CMD.ME,
    // then ME_CMD 0 for a key or Constants.RST for the reset.
    public static class HID_BufferSendReportCmdMode
    {
        public const byte CYG_TRC_SET_KEY = 0x08;
    }

    public enum MixEnterSetCmdMode { MIX = MASTER_CMD.ME }

    public enum MixEnterMixSetCmdMode { KEY = 0x00, RESET = Constants.RST }

    public static class DataLocalPath
    {
        public const string binFileFilter = "bin|*.bin";
    }
}
