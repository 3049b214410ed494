namespace RenraDex.Keyboard.YU65
{
    /// <summary>
    /// A recorded step's key state: down 1, up 0 (as ProgModeViewModel writes them).
    /// </summary>
    public enum KEY_STATUS : byte
    {
        KEY_STATUS_UP = 0,
        KEY_STATUS_DOWN = 1,
    }

    /// <summary>
    /// A macro's roll flag: 1 repeats while held, 0 stops.
    /// </summary>
    public enum PROG_ROLL : byte
    {
        STOP = 0,
        WORKING = 1,
    }

    /// <summary>
    /// A combo key's is_actived flag.
    /// </summary>
    public enum KEY_ACTIVE : byte
    {
        KEY_ACTIVE_OFF = 0,
        KEY_ACTIVE_ON = 1,
    }
}
