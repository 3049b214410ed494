/*
 * Page commands for the MB page and its sub-pages. From MB_ROLL on, each value is the MB_MODE_CMD
 * value plus 16 (ROLL 7 gives 23). The first entries do not follow that rule: MB_BREATH is 18
 * while BREATH is 3.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum MixButtomPageCmd : int
    {
        OPEN = 16,        // 注意这几项顺序与Exe有关
        MB_EQ = 17,
        MB_BREATH = 18,
        MB_STREAM = 19,
        MB_STAR = 20,
        MB_NORMALLY = 21,
        MB_GRADIENT = 22,
        MB_ROLL = 23,
        MB_RIPPLE = 24,
        MB_WIND = 25,
        MB_WAVE = 26,
        MB_LADDER = 27,
        MB_RAIN = 28,
        MB_ASSOCIATE  = 29,
        MB_CROSS      = 30,
        MB_BUMP       = 31,
        MB_WV         = 32,
        MB_ROTATION   = 33,
        MB_BLINK      = 34,
        MB_DONUT      = 35,
        MB_LOVE       = 36,
        MB_MOBA       = 37,
        MB_FPS        = 38,
        MB_HELIX      = 39,
        /// <summary>
        /// Values 29 to 31 already hold sub-page codes here, so the close commands sit at 237 to
        /// 239.
        /// </summary>
        SUB_CLOSE     = 237, // 发送关闭所有子界面
        SUB_CLOSE_OVER = 238,    // 发送关闭所有子界面完成
        CLOSE = 239,    // 关闭
    }
}
