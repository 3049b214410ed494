/*
 * Gives FENVAVO_PRO its own per-page command enums, with the same numbers as the same-named
 * FENVAVO_MINI enums: 0x10 opens a page, 0x1F closes it, and the values between pick an action.
 * Because the names repeat in another namespace, code that imports both namespaces must qualify
 * these types, or the reference is ambiguous.
 */
namespace RenraDex.Keyboard.FENVAVO_PRO
{
    /* ================================================================== */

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
        /// <summary>
        /// SAVE and CANCEL use 0x11 and 0x12, the same pair as KeyLayerPageCmd and
        /// MT_NormallyPageCMD.
        /// </summary>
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
        /// <summary>
        /// APPLY_DELAY and CANCEL_DELAY skip 0x14 and 0x15, which leaves a gap after COMPLETE 0x13.
        /// </summary>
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

    public enum MB_EqPageCmd
    {
        OPEN = 0x10,
        /// <summary>
        /// 0x01 lies below OPEN. EQ_EXT_RESET takes 0x1E, the number that page enums elsewhere give
        /// SUB_CLOSE_OVER.
        /// </summary>
        SET_RECORD_DEVICE  = 0x01,
        EQ_EXT_RESET = 0x1E,
        CLOSE = 0x1F,

        /// <summary>
        /// TEST_ADD 0xE0 lies well outside the 0x10–0x1F page range.
        /// </summary>
        TEST_ADD = 0xE0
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

    /*---------------------------------------------------*/

    public enum ME_ModePageCmd
    {
        /// <summary>
        /// Holds only OPEN, CLOSE and the sub-close pair; the breath and stream sub-pages below
        /// each have their own enum.
        /// </summary>
        OPEN = 0x10,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    #region Mix Enter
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
    #endregion

    /*---------------------------------------------------*/

    public enum MT_NormallyPageCMD
    {
        /// <summary>
        /// Same four codes as ModModePageCmd and KeyLayerPageCmd.
        /// </summary>
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }
    /*---------------------------------------------------*/

}
