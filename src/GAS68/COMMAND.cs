namespace RenraDex.Keyboard.GAS68.View
{
    /// <summary>
    /// The packet head of a key report (byte 0), the 0x08 every GAS68 row carries.
    /// </summary>
    public enum COMMAND
    {
        SET_KEY = 0x08,
    }
}
