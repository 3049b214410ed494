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

    /// <summary>
    /// DEV_INIT reply and the config row PageThread_Proc sends, in DEV_INDEX order from BRIGHT.
    /// </summary>
    public struct DevCfg
    {
        public byte bright;
        public byte dev_mode;
        public byte buttom_actived;
        public byte enter_actived;
        public byte top_actived;
        public byte sync_actived;
        public ushort breath_speed;
        public ushort gradient_speed;
        private byte nullA;
        private byte nullB;
    }

    /// <summary>The on/off byte of a report.</summary>
    public enum BOOL : byte
    {
        FALSE = 0,
        TRUE = 1
    }
}
