/*
 * LOW_POWER_MODE and POWER_MODE_BIT both equal 0x10; POWER_INVALID is 0xF0.
 */
namespace RenraDex.Keyboard.U98
{
    public enum power_mode_t
    {
        HIGH_POWER_MODE = 0x00,
        LOW_POWER_MODE = 0x01 << 4,
        POWER_MODE_BIT = 0x01 << 4,
        POWER_INVALID = 0xf0
    };
}
