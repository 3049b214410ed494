namespace RenraDex.Keyboard.IFD68
{
    /// <summary>A yes/no byte of the device's structs (isRoll, isMulti).</summary>
    public enum Flag : byte
    {
        NO = 0,
        YES = 1,
    }
}
