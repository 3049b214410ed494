namespace RenraDex.UserControl
{
    /// <summary>
    /// What a key does, as a key cell shows it. Normal, Prog and Media are the key modes the
    /// keyboards store (0, 1, 2: the view models cast them to byte for the key tables); Hot and
    /// Change are the hot-key and remap sub-modes of a Normal key.
    /// </summary>
    public enum ProgMode
    {
        Normal = 0,
        Prog = 1,
        Media = 2,
        Hot,
        Change,
    }
}
