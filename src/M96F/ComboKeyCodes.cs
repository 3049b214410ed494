namespace RenraDex.Keyboard.M96F
{
    /// <summary>
    /// Codes the combo-key pages (CBKProg, CBKMod) write, worked out from their callers: every report
    /// row starts with 0x08, the combo-key header goes out as MASTER_CMD.CBK and its steps as CBK_SEQ, a step's type is 0 for a
    /// key and 1 for the mouse (as KEY_TYPE and Hook.TYPE), and a key's mode 2 repeats, 1 fires once
    /// (ModModeViewModel).
    /// </summary>
    public enum USB_CMD { CMD_SET = 0x08 }

    public enum TASK_CMD { CBK_DATA_UPLOAD = MASTER_CMD.CBK, MCU_PROG = MASTER_CMD.CBK_SEQ }

    public static class EventType
    {
        public const byte KEYBOARD = 0;
        public const byte MOUSE = 1;
    }

    public enum MOD_MODE { SINGLE = 1, HOT_UP = 2 }
}
