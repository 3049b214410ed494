namespace RenraDex.Keyboard.Pro84
{
    // The names Pro84's key pages give the bytes of a key report (08 03 cmd row col ...), the same
    // bytes as HEAD_CMD.MASTER_PROC and MASTER_CMD.KEY; byte 2 is 00 for a key's settings (lock,
    // mod) and 01 for its reset.
    public enum HID_ID : byte
    {
        HID_ID_CONFIG = 0x08,
    }

    public enum HID_CMD_CONFIG : byte
    {
        HID_CMD_CONFIG_KEY = 0x03,
    }

    public enum TASK_CMD_CONFIG : byte
    {
        TASK_CMD_CONFIG_KEY_LOCKED = 0x00,
        TASK_CMD_CONFIG_KEY_RESET = 0x01,
    }

    public enum CmdType : byte
    {
        KEYPROG = 0x08,
    }

    public enum KeyProgType : byte
    {
        SINGAL = 0x03,
    }

    /// <summary>ModKey.mode as the key grid shows it (KeyMode: Normal, Fixed, HotKey).</summary>
    public enum FullKeyMod_Mode : byte
    {
        Normal = 0,
        Change = 1,
        Hot = 2,
    }

    /// <summary>ProgKey.type of a step: a key of the board or a mouse button.</summary>
    public enum FullKeyProg_Prog_EventListenType : byte
    {
        Key = 0,
    }

    /// <summary>ModKey.mouseButton, the index of its name in KeyList.mouseStr.</summary>
    public enum Mouse : byte
    {
        NONE = 0,
        LEFT = 1,
        RIGHT = 2,
        MIDDLE = 4,
    }
}
