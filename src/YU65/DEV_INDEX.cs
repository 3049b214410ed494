/*
 * Byte offsets in a device packet. DevCfg lists the same fields from DEV_MODE to MULTIPLEX_CONFIG3
 * in order, each at its packet offset minus 2.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum DEV_INDEX : int
    {
        PACK_HEAD = 0,
        MASTER,
        DEV_MODE = 2,
        KEY_MEM_NUM = 3,
        BRIGHT = 4,
        LIGHT_MODE = 5,
        MC_BRIGHT = 6,
        MC_IS_SYNC = 7,
        MULTIPLEX_CONFIG = 8,
        KEY_DELAY = 9,
        ME_ARGB_SPEED = 10,             // and 11
        ME_SPREAD_SPEED = 12,		    // and 13
        MT_BREATH_SPEED = 14,
        MT_GRADIENT_SPEED = 15,
        MULTIPLEX_CONFIG2 = 16,
        MULTIPLEX_CONFIG3 = 17,
        FN_MB_MODE = 18,                // 颜色中优先级Fn设置蓝光模式
        /// <summary>
        /// FN_MB_MODE and FN_MC_MODE, at 18 and 19, have no DevCfg field.
        /// </summary>
        FN_MC_MODE = 19,

    }
}
