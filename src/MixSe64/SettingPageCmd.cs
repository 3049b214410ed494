/*
 * Setting page codes; DC, DC_PLUS and PWM come after CLOSE, at 0x21 to 0x23.
 */
namespace RenraDex.Keyboard.MixSe64
{
    public enum SettingPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,

        DC = 0x21,
        DC_PLUS,
        PWM
    }
}
