/*
 * Numbers the commands that each FENVAVO_MINI page accepts, with one enum per page or sub-page.
 * They share one scheme: 0x10 opens a page, 0x1F closes it, 0x1D and 0x1E are the sub-close pair,
 * and values in between pick an action or a child page. Each enum is its own type, so equal
 * numbers in different enums, such as 0x11 for SAVE and MB_EQ, only compare equal after a cast.
 */
namespace RenraDex.Keyboard.FENVAVO_MINI
{
    /* ================================================================== */
    public enum NaviPageCMD
    {
        /// <summary>
        /// Zero is the default of an enum, so an unset NaviPageCMD field reads as NULL.
        /// </summary>
        NULL = 0x00,

        OPEN = 0x10,
        G24_ID = 0x30,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,

        //for MASTER
        FACTORY_RESET = 0xCC,
        /// <summary>
        /// FACTORY_RESET 0xCC and IAP_MODE 0xDD have the same numbers as the MASTER_CMD members
        /// with those names.
        /// </summary>
        IAP_MODE = 0xDD,
        LANGUAGE = 0xFD,

        ABOUT = 0xFE,
        TEST = 0xFF
    }

    /* ================================================================== */
    public enum AboutPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /* ================================================================== */
    public enum G24IDPageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        PASTE_ID = 0x12,
        CLOSE = 0x1F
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

    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }

    /* ================================================================ */

    public enum MixEnterPageCmd
    {
        OPEN = 0x10,
        /// <summary>
        /// 0x11 is left unused here. The two effect sub-pages take 0x12 and 0x13.
        /// </summary>
        ME_BREATH = 0x12,
        ME_STREAM = 0x13,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    public enum ME_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum ME_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /*---------------------------------------------------*/
    public enum MixTopPageCmd
    {
        OPEN = 0x10,
        /// <summary>
        /// RESET 0x1B and SELECTOR_RETURN 0x1C sit just below the sub-close pair, apart from the
        /// effect codes 0x11 to 0x13.
        /// </summary>
        NORMALLY = 0x11,
        BREATH = 0x12,
        GRADIENT = 0x13,
        RESET = 0x1B,
        SELECTOR_RETURN = 0x1C,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    public enum MT_NormallyPageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }

    /*---------------------------------------------------*/
    public enum MixButtomPageCmd
    {
        OPEN = 0x10,
        /// <summary>
        /// The eight effect sub-pages take 0x11 to 0x18 in order, and each has its own OPEN/CLOSE
        /// enum below.
        /// </summary>
        MB_EQ = 0x11,
        MB_BREATH = 0x12,
        MB_STREAM = 0x13,
        MB_STAR = 0x14,
        MB_NORMALLY = 0x15,
        MB_GRADIENT = 0x16,
        MB_ROLL = 0x17,
        MB_RIPPLE = 0x18,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F
    }

    public enum MB_EqPageCmd
    {
        OPEN = 0x10,
        /// <summary>
        /// 0x01 lies below OPEN. EQ_EXT_RESET uses 0x1E, the number the other page enums give
        /// SUB_CLOSE_OVER.
        /// </summary>
        SET_RECORD_DEVICE  = 0x01,
        EQ_EXT_RESET = 0x1E,
        CLOSE = 0x1F,

        /// <summary>
        /// TEST_ADD 0xE0 lies far outside the 0x10–0x1F page range.
        /// </summary>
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

    public enum MB_RollPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /* ================================================================ */

    public enum MixCirclePageCmd
    {
        OPEN = 0x10,
        /// <summary>
        /// The eight circle effects use 0x11 to 0x18, in a different order from the MC_MODE_CMD
        /// codes: APM_STREAM is 0x11 here but 2 there.
        /// </summary>
        MC_APM_STREAM = 0x11,
        MC_STREAM = 0x12,
        MC_APM_GRADIENT = 0x13,
        MC_BREATH = 0x14,
        MC_GRADIENT = 0x15,
        MC_STAR = 0x16,
        MC_NORMALLY = 0x17,
        MC_BLINK = 0x18,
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

}
