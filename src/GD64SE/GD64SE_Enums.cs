/*
 * Numbers the GD64SE page commands, plus a few small enums for key, macro and click values. The
 * page enums follow the shared scheme: 0x10 opens a page, 0x1F closes it, 0x1D and 0x1E are the
 * sub-close pair, and values between pick a child page or an action. MixButtomPageCmd also has
 * codes 0x21 to 0x23 past CLOSE. The last six enums name only the values they list, so any other
 * number cast to them is legal but has no name.
 */
namespace RenraDex.Keyboard.GD64SE
{
    /* ================================================================== */
    public enum NaviPageCMD
    {
        NULL = 0x00,

        /// <summary>
        /// Here 0x11 to 0x16 name the child pages, one code each; the FENVAVO_MINI NaviPageCMD has
        /// nothing in that range.
        /// </summary>
        OPEN = 0x10,
        KEY_PROG = 0x11,
        MIX_BUTTOM = 0x12,
        MIX_ATTACH = 0x13,
        MIX_TOP = 0x14,
        MIX_ENTER = 0x15,
        MIX_CIRCLE = 0x16,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,

        //for MASTER
        FACTORY_RESET = 0xCC,
        /// <summary>
        /// FACTORY_RESET and IAP_MODE reuse 0xCC and 0xDD, the numbers of the FENVAVO_MINI
        /// MASTER_CMD members with the same names.
        /// </summary>
        IAP_MODE = 0xDD,
        LANGUAGE = 0xFD,
        ABOUT = 0xFE,
        TEST = 0xFF
    }

    /* ================================================================== */

    public enum ModModePageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }

    /* ================================================================== */

    public enum ProgModePageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,
        //新增接口
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,
        CLOSE = 0x1F,
    }

    /* ================================================================== */

    public enum MediaModePageCmd
    {
        /// <summary>
        /// Same four codes as ModModePageCmd and KeyLayerPageCmd.
        /// </summary>
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }

    /* ================================================================== */

    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }

    /* ================================================================== */
    public enum MixButtomPageCmd
    {
        OPEN = 0x10,
        MB_EQ= 0x11,
        MB_BREATH = 0x12,
        MB_STREAM = 0x13,
        MB_STAR = 0x14,
        MB_NORMALLY = 0x15,
        MB_GRADIENT = 0x16,
        MB_ROLL = 0x17,
        MB_RIPPLE = 0x18,
        /// <summary>
        /// MB_WIND brings the effect codes to nine, 0x11 to 0x19, one for each effect field of
        /// MixButtom.
        /// </summary>
        MB_WIND = 0x19,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F
        //for MASTER
        ,DC = 0x21,
        /// <summary>
        /// DC, DC_PLUS and PWM take 0x21 to 0x23, past CLOSE. The comma that opens DC's line is
        /// what separates it from CLOSE.
        /// </summary>
        DC_PLUS=0x22,
        PWM = 0x23

    }

    public enum MB_EqPageCmd
    {
        OPEN = 0x10,
        /// <summary>
        /// SET_RECORD_DEVICE 0x01 lies below OPEN. EQ_EXT_RESET shares 0x1E with the SUB_CLOSE_OVER
        /// of the other page enums.
        /// </summary>
        SET_RECORD_DEVICE  = 0x01,
        EQ_EXT_RESET = 0x1E,
        CLOSE = 0x1F,

        //for test
        TEST_ADD=0xE0

    }

    public enum MB_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    public enum MB_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    public enum MB_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    public enum  MB_RollPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_WindPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /* ================================================================ */

    public enum MixCirclePageCmd
    {
        OPEN = 0x10,
        MC_APM_STREAM = 0x11,
        MC_STREAM = 0x12,
        MC_APM_GRADIENT = 0x13,
        MC_BREATH = 0x14,
        MC_GRADIENT = 0x15,
        MC_STAR = 0x16,
        MC_NORMALLY = 0x17,
        MC_BLINK = 0x18,
        /// <summary>
        /// MC_APM_REPTILE adds 0x19, which makes nine circle effects starting at 0x11.
        /// </summary>
        MC_APM_REPTILE = 0x19,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F
    }

    public enum MC_ApmStreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    public enum MC_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    public enum MC_ApmGradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    public enum MC_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    public enum MC_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    public enum MC_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    public enum MC_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    public enum MC_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MC_ApmReptilePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /*=====================================================================*/

    public enum MixTopPageCmd
    {
        OPEN = 0x10,
        NORMALLY = 0x11,
        BREATH = 0x12,
        GRADIENT = 0x13,
        /// <summary>
        /// RESET 0x1B and SELECTOR_RETURN 0x1C sit just below the sub-close pair, apart from the
        /// three effect codes.
        /// </summary>
        RESET = 0x1B,
        SELECTOR_RETURN = 0x1C,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    /*=====================================================*/
    public enum MixAttachPageCmd
    {
        OPEN = 0x10,
        MA_RIPPLE = 0x11,
        MA_LASER = 0x12,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F
    }
    /*=====================================================*/
    /* Light Control Page Cmd */
    /*---------------------------------------------------*/
    public enum MixEnterPageCmd
    {
        OPEN = 0x10,
        /// <summary>
        /// SINGLE to RIPPLE equal ME_MODE_CMD 1 to 4 plus 0x10, and PROG 0x15 takes CUSTOM 5's
        /// place in the same way. RESET, LOCK and SELECTOR_RETURN fill 0x1A to 0x1C.
        /// </summary>
        SINGLE = 0x11,
        AREA = 0x12,
        LAZER = 0x13,
        RIPPLE = 0x14,
        PROG = 0x15,
        RESET = 0x1A,
        LOCK = 0x1B,
        SELECTOR_RETURN = 0x1C,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    public enum ME_SinglePageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }

    public enum ME_NormalPageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }

    public enum ME_CustomPageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,
        MOUSE_HOOK_PAUSE = 0x14, //鼠标键盘监听指令
        MOUSE_HOOK_RESUME = 0x15,//鼠标键盘监听指令
        //新增接口
        APPLY_DELAY = 0x16,
        /// <summary>
        /// With the two hook codes at 0x14 and 0x15, this enum fills 0x10 to 0x17 without a gap,
        /// whereas ProgModePageCmd skips 0x14 and 0x15.
        /// </summary>
        CANCEL_DELAY = 0x17,
        CLOSE = 0x1F,
    }

    /*---------------------------------------------------*/
    public enum MT_NormallyPageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }

    /* The names ModModeViewModel and the effect pages use, with the values the files beside them write:
       mod.type 0 key / 1 mouse (Key_ModReset sets 0 with the key's own row and column), mod.mode 0 normal /
       1 change / 2 hot (FullKeyProgViewModel's display switch), key mode 0 = remap (prog writes 1), byte 2
       of the first packet 0 (as prog and media send it), click state 1 = pressed (KeyLayerViewModel). */
    public enum KEY_TYPE
    {
        KEY_TYPE_KEY = 0x00,
        KEY_TYPE_MOUSE = 0x01,
    }
    public enum MOD_MODE
    {
        /// <summary>
        /// Three consecutive values, 0 to 2. Zero, MOD_MODE_KEY, is also the default of any unset
        /// field of this type.
        /// </summary>
        MOD_MODE_KEY = 0x00,
        MOD_MODE_KEYBOARD = 0x01,
        MOD_MODE_FREQUENCY = 0x02,
    }
    public enum KEY_MODE
    {
        /// <summary>
        /// The only member, and it is zero, so default(KEY_MODE) and any unset field of this type
        /// read as KEY_MODE_INVALID. Any other number cast in has no name.
        /// </summary>
        KEY_MODE_INVALID = 0x00,
    }
    public enum PROG_REQ_STATUS
    {
        /// <summary>
        /// Again the only member is zero, so an unset PROG_REQ_STATUS reads as PROG_REQ_CONTINUE.
        /// </summary>
        PROG_REQ_CONTINUE = 0x00,
    }
    public enum KeyClickPage
    {
        /// <summary>
        /// Only 1 is named. default(KeyClickPage) is 0, which has no member name.
        /// </summary>
        KEYDOWN = 0x01,
    }
    public enum PageThreadCmd
    {
        /// <summary>
        /// 0x10 is the number every page enum here uses for OPEN.
        /// </summary>
        OPEN = 0x10,
    }
}
