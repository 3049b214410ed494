namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// ModeKeyStruct.mode: 0 the key sends itself, 1 a remap or combination, 2 a repeating (hot) key with interval.
    /// </summary>
    public enum KeyMode : byte
    {
        MODE_NONE = 0,
        MODE_COMB = 1,
        MODE_HOT = 2,
    }
}
