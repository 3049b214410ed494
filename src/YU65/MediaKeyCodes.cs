namespace RenraDex.Keyboard.YU65
{
    /// <summary>
    /// A media key's group (MediaKey.index): playback and volume are CONSUMER, the launch keys LANCH.
    /// </summary>
    public enum MediaKeyIndex : byte
    {
        CONSUMER = 1,
        LANCH = 2,
    }

    /// <summary>
    /// The CONSUMER group's codes (MediaKey.data), one bit each.
    /// </summary>
    public enum Yu65MeidaCONSUMERCode : byte
    {
        CD = 0,
        NEXT = 1,
        BACK = 2,
        PAUSE = 4,
        STOP = 8,
        SHUT = 16,
        ADD = 32,
        DCR = 64,
        MUTE = 128,
    }

    /// <summary>
    /// The LANCH group's codes (MediaKey.data).
    /// </summary>
    public enum Yu65MeidaLANCHCode : byte
    {
        Kernel = 2,
        FILE = 4,
        MAIL = 8,
    }

    /// <summary>
    /// The media page's buttons: the index of each in CBKMediaViewModel's check array.
    /// </summary>
    public enum Yu65MediaKeyType : byte
    {
        CD = 0,
        BACK,
        PAUSE,
        NEXT,
        STOP,
        SHUT,
        ADD,
        DCR,
        MUTE,
        Kernel,
        MAIL,
        FILE,
    }
}
