namespace RenraDex.UserControl
{
    /// <summary>
    /// The style of a ProgKeyboardButton (its CurStyle). Normal, 0, is a key the user can pick for
    /// programming; the key pages open their selector only on such a key.
    /// </summary>
    public enum KeyStyle
    {
        Normal = 0,
    }
}
