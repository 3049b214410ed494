/*
 * Packet byte offsets; SPEED1 spans bytes 3–4 and SPEED2 spans 5–6, so IS_CUSTOM_RGB starts at 7.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum MA_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        MODE = 2,
        SPEED1 = 3,
        SPEED2 = 5,
        IS_CUSTOM_RGB = 7,
        R = 8,
        G = 9,
        B = 10
    };
}
