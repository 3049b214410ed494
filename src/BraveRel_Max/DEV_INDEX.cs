namespace RenraDex.Keyboard.BraveRel_Max
{
    /// <summary>
    /// MT_BREAETH_SPEED takes two bytes, so the next field is at 10.
    /// </summary>
    public enum DEV_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        BRIGHT = 2,
        DEV_MODE = 3,
        BUTTOM_ACTIVED = 4,
        ENTER_ACTIVED = 5,
        TOP_ACTIVED = 6,
        SYNC_ACTIVED = 7,
        MT_BREAETH_SPEED = 8,
        MT_GRADIENT_SPEED = 10
    }
}
