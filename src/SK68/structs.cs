using System;

namespace RenraDex.Keyboard.SK68
{
    /// <summary>
    /// Byte positions inside a top-light packet for this family; unlike the SK75 layout there is no
    /// command-type byte, so COL sits at offset 2.
    /// </summary>
    public enum MT_INDEX
    {
        PACK_HEAD,
        MASTER,
        COL,
        ROW,
        REGION,
        ACTIVE,
        MODE,
        R,
        G,
        B
    }

    public struct MT_Led
    {
        public byte actived;
        public byte mode;
        public MT_Light normally;
        public MT_Light breath;
    }

    public struct MT_Light
    {
        public byte r;
        public byte g;
        public byte b;
    }

    /// <summary>
    /// Mode values start at 1, so a zero mode byte matches none of them.
    /// </summary>
    public enum MT_MODE_CMD
    {
        NORMALLY = 1,
        BREATH,
        GRADIENT
    }

    public struct MixTop
    {
        public MT_Led[,] led;
    }

    /// <summary>
    /// Page commands share one scheme: OPEN is 0x10, and the close codes sit at 0x1D to 0x1F.
    /// </summary>
    public enum MixTopPageCmd
    {
        OPEN = 0x10,
        NORMALLY,
        BREATH,
        GRADIENT,
        RESET = 0x1B,
        SELECTOR_RETURN = 0x1C,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    public struct MixCircle
    {
        public byte mode;
        public byte nullA;
        public MC_Breath breath;
        public MC_Light gradient;
        public MC_Light stream;
        public MC_Light star;
        public MC_Light apmGradient;
        public MC_Light apmStream;
        public MC_Normally normally;
        public MC_Breath blink;
        public MC_Breath apm_reptile;
    }

    public enum MixCirclePageCmd
    {
        OPEN = 0x10,
        MC_APM_STREAM,
        MC_STREAM,
        MC_APM_GRADIENT,
        MC_BREATH,
        MC_GRADIENT,
        MC_STAR,
        MC_NORMALLY,
        MC_BLINK,
        MC_APM_REPTILE,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F
    }
    //底部模式
    public struct MixButtom
    {
        public byte mode;
        public byte nullA;
        public MB_Eq eq;
        public MB_Normally normally;
        public MB_Breath breath;
        public MB_Light gradient;
        public MB_Light stream;
        public MB_Light star;
        public MB_Light roll;
        public MB_Light ripple;
        public MB_Light wind;
    }

    public enum MixButtomPageCmd
    {
        OPEN = 0x10,
        MB_EQ,
        MB_BREATH,
        MB_STREAM,
        MB_STAR,
        MB_NORMALLY,
        MB_GRADIENT,
        MB_ROLL,
        MB_RIPPLE,
        MB_WIND,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
        DC = 0x21,
        DC_PLUS = 0x22,
        PWM = 0x23
    }

    public enum MixAttachPageCmd
    {
        OPEN = 0x10,
        MA_RIPPLE,
        MA_LASER,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER,
        CLOSE = 0x1F,
    }

    public enum MixEnterPageCmd
    {
        OPEN = 0x10,
        SINGLE = 0x11,
        AREA,
        LAZER,
        RIPPLE,
        PROG,
        RESET = 0x1A,
        LOCK,
        SELECTOR_RETURN,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// NULL is 0 so a zero-initialized page command means no page; the high codes 0xCC and 0xDD
    /// match the factory-reset and IAP values in MASTER_CMD.
    /// </summary>
    public enum NaviPageCMD
    {
        NULL = 0,
        OPEN = 0x10,
        KEY_PROG,
        MIX_BUTTOM = 0x12,
        MIX_ATTACH = 0x13,
        MIX_TOP = 0x14,
        MIX_ENTER = 0x15,
        MIX_CIRCLE = 0x16,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
        FACTORY_RESET = 0xCC,
        IAP_MODE = 0xDD,
        LANGUAGE = 0xFD,
        ABOUT = 0xFE,
        TEST = 0xFF
    }

    public struct ModeKeyStruct
    {
        public byte type;
        public byte keyRow;
        public byte keyCol;
        public byte mouseButton;
        public UInt16 mouseX;
        public UInt16 mouseY;
        public byte mouseWheel;
        public byte mode;
        public UInt16 interval;
    }

    public enum ProgModePageCmd
    {
        OPEN = 0x10,
        SAVE,
        RECORD,
        COMPLETE,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,
        CLOSE = 0x1F
    }

    public enum MediaModePageCmd
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F
    }

    public enum ModModePageCmd
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F
    }

    public enum MT_NormallyPageCMD
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F
    }
}
