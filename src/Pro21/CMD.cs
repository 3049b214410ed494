/*
 * Defines command codes, packet position names, mode numbers and plain data structs for this
 * namespace; nothing here runs or holds state. Page command enums share one scheme: OPEN is 0x10,
 * CLOSE is 0x1f, and actions are numbered from 0x11. The INDEX enums name positions counted from
 * PACK_HEAD at 0 and MASTER at 1, and a gap of two between neighbours leaves room for a
 * two-position value. Structs get C#'s default sequential layout, so their field order and widths
 * fix the unmanaged layout.
 */
namespace RenraDex.Keyboard.Pro21
{



    

    








    





    /// <summary>
    /// Four one-byte fields come before the ushort, so under natural alignment speed1 starts at
    /// offset 4 and the struct spans 6 bytes.
    /// </summary>
    public struct MC_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
    }






    public struct MC_Light
    {
        public ushort speed1;
        public ushort speed2;
    }




    public struct MC_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }



    



    
    public enum ME_CustomPageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,
        MOUSE_HOOK_PAUSE = 0x14,
        MOUSE_HOOK_RESUME = 0x15,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,
        CLOSE = 0x1f
    }

    /// <summary>
    /// ME_ALL_STEP at 3 and KEY_COL at 5 leave two positions for the step count, and ROLL_DELAY at
    /// 0xe and STEP at 0x12 leave four. Column comes before row here.
    /// </summary>
    public enum ME_INDEX
    {
        PACK_HEAD = 0x0,
        MASTER = 0x1,
        ME_CMD = 0x2,
        ME_ALL_STEP = 0x3,
        KEY_COL = 0x5,
        KEY_ROW = 0x6,
        IS_LOCK = 0x7,
        MODE = 0x8,
        IS_CUSTOM_RGB = 0x9,
        LED_R = 0xa,
        LED_G = 0xb,
        LED_B = 0xc,
        IS_ROLL = 0xd,
        ROLL_DELAY = 0xe,
        STEP = 0x12
    }

    public struct ME_KeyStruct
    {
        public byte locked;
        public byte mode;
        public byte nullA;
        public byte nullB;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ME_CustomStruct custom;
    }


    /// <summary>
    /// Numbering starts at 1 (SINGLE 1, AREA 2, LAZER 3, RIPPLE 4, CUSTOM 5), so a zeroed value
    /// matches no mode.
    /// </summary>
    public enum ME_MODE_CMD
    {
        SINGLE = 0x1,
        AREA,
        LAZER,
        RIPPLE,
        CUSTOM
    }
    
    public enum ME_NormalPageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1f
    }


    public enum ME_OFFSET
    {
        INIT_STRUCT_OFFSET = 0xc
    }


    public enum ME_SinglePageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1f
    }


    public enum MT_INDEX
    {
        PACK_HEAD = 0x0,
        MASTER = 0x1,
        COL = 0x2,
        ROW = 0x3,
        REGION = 0x4,
        ACTIVE = 0x5,
        MODE = 0x6,
        R = 0x7,
        G = 0x8,
        B = 0x9
    }

    public enum MT_MODE_CMD
    {
        NORMALLY = 0x1,
        BREATH,
        GRADIENT
    }
    public enum MT_NormallyPageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1f
    }
    public enum MediaModePageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1f
    }

    
    /// <summary>
    /// Implicit values continue from MB_EQ = 17, giving MB_BREATH 18 through MB_WIND 25.
    /// SUB_CLOSE_OVER is 0x1e, and DC_PLUS 0x22 and PWM 0x23 follow DC.
    /// </summary>
    public enum MixButtomPageCmd
    {
        OPEN = 16,
        MB_EQ = 17,
        MB_BREATH,
        MB_STREAM,
        MB_STAR,
        MB_NORMALLY,
        MB_GRADIENT,
        MB_ROLL,
        MB_RIPPLE,
        MB_WIND,
        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER,
        CLOSE = 0x1f,
        DC = 0x21,
        DC_PLUS,
        PWM
    }

    /// <summary>
    /// Every member is a value type, so copying a MixCircle copies every nested effect block.
    /// </summary>
    public struct MixCircle
    {
        public byte mode;// 模式
        public byte nullA;// 兼容
        public MC_Breath breath;//呼吸
        public MC_Light gradient; // 无畏渐变
        public MC_Light stream;// 无畏拖尾
        public MC_Light star;// 无畏烟花
        public MC_Light apmGradient;// apm渐变
        public MC_Light apmStream;// apm拖尾
        public MC_Normally normally; // 常亮
        public MC_Breath blink; //闪烁
        public MC_Breath apm_reptile;//爬行
    }
    


    
    public enum ModModePageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1f
    }
    /// <summary>
    /// Natural alignment puts mouseX at offset 4, mouseY at 6, mouseWheel at 8, mode at 9 and
    /// interval at 10, for 12 bytes in all.
    /// </summary>
    public struct ModeKeyStruct
    {
        public byte type;
        public byte keyRow;
        public byte keyCol;
        public byte mouseButton;
        public ushort mouseX;
        public ushort mouseY;
        public byte mouseWheel;
        public byte mode;
        public ushort interval;
    }


    /// <summary>
    /// STEP_COL and STEP_MOUSE both equal 0x11, so the two names address one position, and
    /// converting 0x11 back to a name may return either. STEP_INTERVAL at 0xc leaves four positions
    /// before STEP_TYPE at 0x10.
    /// </summary>
    public enum SEQ_INDEX
    {
        PACK_HEAD = 0x0,
        MASTER = 0x1,
        MODE = 0x2,
        ALL_PACK_CNT = 0x3,
        CUR_PACK_NUM = 0x5,
        LAST_PACK_STEP = 0x7,
        KEY_COL = 0x8,
        KEY_ROW = 0x9,
        ALL_STEP = 0xa,
        STEP_INTERVAL = 0xc,
        STEP_TYPE = 0x10,
        STEP_COL = 0x11,
        STEP_ROW = 0x12,
        STEP_MOUSE = 0x11,
        STEP_STATUS = 0x13
    }

    /// <summary>
    /// USB_MODE is 15 while the BLE modes are 0 and 1, so a zero value reads as BLE_MODE1, not as
    /// unset.
    /// </summary>
    public enum conn_mode_t
    {
        USB_MODE = 15,
        BLE_MODE1 = 0,
        BLE_MODE2 = 1,
    }

    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte nullA;

    }

    /// <summary>
    /// POWER_MODE_BIT equals LOW_POWER_MODE. Masking a value with it leaves 0x00 (HIGH_POWER_MODE)
    /// or 0x10 (LOW_POWER_MODE); for example, 0x13 &amp; 0x10 = 0x10. POWER_INVALID (0xF0) differs
    /// from both only when the whole value is compared.
    /// </summary>
    public enum power_mode_t
    {
        POWER_INVALID = 0xF0,
        HIGH_POWER_MODE = 0x00,
        LOW_POWER_MODE = 0x10,
        POWER_MODE_BIT = 0x10,
    }
}
