namespace RenraDex.UserControl
{
    /// <summary>
    /// The style of a MixEnterButton (its CurStyle). Common, 0, is a keycap cell the user can pick;
    /// the lighting pages take a click only on such a cell.
    /// </summary>
    public enum MixEnterButtonStyle
    {
        Common = 0,
    }
}
