namespace RenraDex.Keyboard.GAS68
{
    /// <summary>
    /// A key's function in its KEY_MODE byte (low nibble; the lock flag sits above it): 0 a plain
    /// key as ModMode writes it, 1 a macro.
    /// </summary>
    public enum KeyFuncMode : byte
    {
        MACRO = 1,
    }
}
