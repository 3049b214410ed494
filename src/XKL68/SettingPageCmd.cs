/*
 * Codes for the setting page: open, close, DC, DC plus and PWM.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum SettingPageCmd : int
    {
        OPEN = 16,
        CLOSE = 31,
        DC = 33,
        DC_PLUS = 34,
        PWM = 35,
    }
}
