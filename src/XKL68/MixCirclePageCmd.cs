/*
 * Page commands for the MC page. From MC_STAR on, each value is the MC_MODE_CMD value plus 16
 * (STAR 6 gives 22).
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum MixCirclePageCmd : int
    {
        OPEN = 16,        // 注意这几项顺序与Exe有关
        MC_APM_STREAM = 17,
        MC_STREAM = 18,
        MC_APM_GRADIENT = 19,
        MC_BREATH = 20,
        MC_GRADIENT = 21,
        MC_STAR = 22,
        MC_NORMALLY = 23,
        MC_BLINK = 24,
        MC_APM_REPTILE = 25,
        MC_TIMER = 26,
        MC_BUMP = 27,
        MC_LAZER = 28,
        MC_HORSE = 29,
        /// <summary>
        /// MC_HORSE already takes 29, so the close codes move to 253 to 255.
        /// </summary>
        SUB_CLOSE     = 253, // 发送关闭所有子界面
        SUB_CLOSE_OVER = 254,    // 发送关闭所有子界面完成
        CLOSE = 255,    // 关闭
    }
}
