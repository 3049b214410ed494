namespace RenraDex.Keyboard.M75F
{
    /// <summary>ModKey.mode: a single mapping, a mapping onto the key below, or a repeat at ModKey.interval.</summary>
    public enum MOD_WORK_MODE
    {
        ONLY = 0,
        WORK = 1,
        HOT = 2,
    }

    /// <summary>ModKey.mouseButton, bit flags that also index KeyList.mouseStr.</summary>
    public enum MOUSE_BUTTON
    {
        NONE = 0,
        LEFT = 1,
        RIGHT = 2,
        MID = 4,
    }

    /// <summary>A combo key's is_actived byte.</summary>
    public enum ACTIVED
    {
        OFF = 0,
        ON = 1,
    }

    /// <summary>Low nibble of a key row's byte 8 (the lock flag is the high nibble).</summary>
    public enum KEY_FUNC
    {
        FUNC_NULL = 0,
    }

    /// <summary>ProgKey.type of a macro step (ProgModeViewModel writes 0 for a key, 1 for the mouse).</summary>
    public enum ProgType
    {
        PROG_TYPE_KEY = 0,
        PROG_TYPE_MOUSE = 1,
    }

    /// <summary>ProgKey.status of a macro step: 1 pressed, 0 released.</summary>
    public enum ProgAction
    {
        PROG_ACTION_UP = 0,
        PROG_ACTION_DOWN = 1,
    }

    /// <summary>A recorded mouse event's state: 1 is a press.</summary>
    public enum MouseState
    {
        CLICK = 1,
    }

    /// <summary>Combo-key report sizes: trigger keys per combo key, macro steps per CBK_SEQ packet.</summary>
    public enum BurialPoint
    {
        BURIAL_KEY_NUM = 6,
    }

    public enum CBKProtocol
    {
        LOOP_5015 = 1,
    }

    /// <summary>The texts of the combo-key macro length warning.</summary>
    public class ConstThis
    {
        private static readonly ConstThis instance = new ConstThis();
        public static ConstThis GetInstance() { return instance; }
        public string MAX_TIP_MSG = "存储失败，保存的宏超出最大允许的时长\r\n最大允许时长为600ms";
        public string ERROR = "提示";
    }
}
