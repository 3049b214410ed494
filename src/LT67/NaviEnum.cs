namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// The command each light-ring page sends itself when it loads: its page enum's OPEN (0x10).
    /// </summary>
    public enum NaviEnum
    {
        MC_ApmStream = 0x10,
        MC_Breath = 0x10,
        MC_Gradient = 0x10,
        MC_Blink = 0x10,
        MC_ApmReptile = 0x10,
        MC_Bump = 0x10,
    }
}
