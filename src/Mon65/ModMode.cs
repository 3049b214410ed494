namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// ModKey.mode: a plain key, a remap, or a turbo key (FullKeyProgViewModel.ReloadKey shows 0, 1, 2
    /// as ProgMode.Normal, Change, Hot).
    /// </summary>
    public enum ModMode : byte
    {
        NORMAL = 0,
        MOD = 1,
        TURBO = 2,
    }

    /// <summary>
    /// ModKey.type: 0 keyboard, 1 mouse.
    /// </summary>
    public enum ModeType : byte
    {
        KEY = 0,
        MOUSE = 1,
    }

    /// <summary>
    /// Key.mode: 0 remap (the ModKey applies), 1 macro, 2 media.
    /// </summary>
    public enum KeyMode : byte
    {
        NORMAL = 0,
    }
}
