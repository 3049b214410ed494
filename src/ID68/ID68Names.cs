namespace RenraDex.Keyboard.ID68
{
    // The names ID68's view models use and no file held, written from their callers: the media
    // codes follow the flags MediaModeViewModel sets (index 1 consumer, 2 graphic; the bits the
    // models of this generation send), the EQ sizes follow MB_EqViewModel's gain[2, 6], the
    // macro step codes follow the step layout the init reply carries (type 1 = mouse button).
    public static class MEDIA_DEVICE
    {
        public const byte CONSUMER_DEVICE = 1;
        public const byte GRAHPHIC_DEVICE = 2;
    }

    public static class CONSUMER_DEVICE
    {
        public const byte CONSUMER_OFF = 0x00;
        public const byte CONSUMER_PLAY = 0x02;
        public const byte CONSUMER_PAUSE = 0x04;
        public const byte CONSUMER_NEXT = 0x01;
        public const byte CONSUMER_PREVIOUS = 0x08;
        public const byte CONSUMER_MUTE = 0x10;
        public const byte CONSUMER_INC = 0x20;
        public const byte CONSUMER_DEC = 0x40;
        public const byte CONSUMER_OTHERS = 0x80;
    }

    public static class GRAPHIC_DEVICE
    {
        public const byte GRAPHIC_UP = 0x02;
        public const byte GRAPHIC_DOWN = 0x08;
        public const byte GRAPHIC_LEFT = 0x04;
    }

    /// <summary>The media page's button parameters (MediaModeViewModel.MeidaKeyCmd_Execute).</summary>
    public static class BaseNavigationPage
    {
        public enum ShortCutName
        {
            MEDIA_OFF, MEDIA_PLAY, MEDIA_PAUSE, MEDIA_STOP, MEDIA_PREVIOUS, MEDIA_MUTE, MEDIA_INC, MEDIA_DEC, MEDIA_OTHERS,
            GRAPHIC_UP, GRAPHIC_DOWN, GRAPHIC_LEFT,
        }
    }

    /// <summary>Keyboard-hook window messages (wParam).</summary>
    public enum WM
    {
        KEYDOWN = 0x0100,
        KEYUP = 0x0101,
        SYSKEYDOWN = 0x0104,
        SYSKEYUP = 0x0105,
    }

    public enum Msg
    {
        KeyDown = WM.KEYDOWN,
        KeyUp = WM.KEYUP,
        SysKeyDown = WM.SYSKEYDOWN,
        SysKeyUp = WM.SYSKEYUP,
    }

    /// <summary>Hook.ClickData.state: 1 when the key or button went down.</summary>
    public enum CLICK_STATE
    {
        CLICK_DOWN = 1,
        PRESSED = CLICK_DOWN,
    }

    /// <summary>Hook FIFO entry type: a key (Hook.TYPE.KB_TYPE) or a mouse button.</summary>
    public enum CLICK_TYPE
    {
        CLICK_KEY = Hook.TYPE.KB_TYPE,
        CLICK_MOUSE = 1,
    }

    public enum PROG_BEHAVIOUR
    {
        BEHAVIOUR_KEY = 0,
        BEHAVIOUR_BUTTON = 1,
    }

    /// <summary>A macro step's state byte: bit 0 set for a press, none for a release.</summary>
    public enum ONE_BYTE
    {
        BIT_NONE = 0,
        BIT_0 = 1,
    }

    public enum COMBO_MODE_TYPE
    {
        COMBO_MODE_00 = 0,
        COMBO_MODE_01 = 1,
    }

    /// <summary>A key's mode byte (KEY_MODE).</summary>
    public enum FUNC_MODE
    {
        PROG_MODE = KEY_MODE.PROG,
    }

    public enum SAMPLE_SET { MAX_NUM = 2 }
    public enum IIS_IN { MAX_NUM = 3 }
    public enum IIS_OUT { MAX_NUM = 3 }
    public enum DEV_INIT { MAIN_GAIN = 12 }
    public enum LAYER_NUM { MAX_NUM = 4 }
}
