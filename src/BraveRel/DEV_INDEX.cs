namespace RenraDex.Keyboard.BraveRel
{
    /// <summary>
    /// Byte offsets into the device-state packet; MT_BREAETH_SPEED takes two bytes, hence the jump
    /// to 10.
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
