namespace RenraDex.Keyboard.IFDNL68
{
    /// <summary>
    /// A key's lock byte (KeyStruct.locked): 0 free, 1 locked.
    /// </summary>
    public enum EnableOrDisable
    {
        disable = 0,
        enable = 1,
    }

    /// <summary>
    /// The remap sub-mode (ModKey.mode / type): normal key, multi-key combo, hot key; the key page
    /// shows them as ProgMode Normal, Change and Hot.
    /// </summary>
    public enum ModMode
    {
        Normal = 0,
        Mutiple = 1,
        Hot = 2,
    }

    /// <summary>
    /// A macro step's type (ProgKey.type): the recorder writes 0 for a press and 1 for a release.
    /// </summary>
    public enum KeyState
    {
        Down = 0,
        Up = 1,
    }

    /// <summary>
    /// The range a MixTop edit applies to (MT_INDEX.REGION): the picked light, its row, or all;
    /// None is never stored.
    /// </summary>
    public enum MT_REGION_CMD
    {
        None = 0,
        SINGLE = 0x01,
        TRANSVERSE = 0x02,
        GLOBAL = 0x05,
    }
}
