namespace RenraDex.Keyboard.LT64
{
    /// <summary>
    /// This header is 8 bytes, matching CBKP_OFFSET. key_cnt gives how many entries of the key
    /// array are in use.
    /// </summary>
    public struct CBKProgStruct
    {
        public uint crc_value;
        public ushort allStep;
        public byte nullA;
        public byte key_cnt;
        public CBKStruct[] key;
    }

    /// <summary>
    /// Header-only variant: the same 8 bytes, with the pad byte read as an enable flag.
    /// </summary>
    public struct CBKProgStruct111
    {
        public uint crc_value;
        public ushort allStep;
        public byte is_enabled;
        public byte key_cnt;
    }

    /// <summary>
    /// One combo entry. Each trig_key_row word is a bitmask over the columns of rows 0 to 4, naming
    /// the keys that make up the combo.
    /// </summary>
    public struct CBKStruct
    {
        public byte is_actived;
        public byte mode;
        public MediaKeyStruct media;
        public uint trig_key_row0;
        public uint trig_key_row1;
        public uint trig_key_row2;
        public uint trig_key_row3;
        public uint trig_key_row4;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    }

    /// <summary>
    /// Offsets in a combo-key packet. TRIG and MODE are both 8, and the mod, prog and media groups
    /// reuse offsets from 9, so CMD decides which layout applies.
    /// </summary>
    /// <summary>
    /// IMPORT_START, IMPORT and IMPORT_GET are the commands for moving combo lists to and from the
    /// device in several steps.
    /// </summary>
    /// <summary>
    /// Matches the LT64 DEV_INDEX order, where the two bytes after the speeds are the extra
    /// multiplex configs instead of a sync flag.
    /// </summary>
    public struct DevCfg
    {
        public byte devPlexConfig;
        public byte keyMemNum;
        public byte bright;
        public byte light_mode;
        public byte circleBright;
        public byte circleSync;
        public byte multiPlexConfig;
        public byte keyDelay;
        public ushort meArgbSpeed;
        public ushort meSpreadSpeed;
        public byte mtBreathSpeed;
        public byte mtGradientSpeed;
        public byte multiPlexConfig2;
        public byte multiPlexConfig3;
    }

    public struct FullKeyProgStruct
    {
        public uint crcValue;
        public uint allStep;
        public KeyStruct[,] key;
    }

    /// <summary>
    /// Three pad bytes, then the channel byte and a 4-byte address, 8 bytes in all.
    /// </summary>
    public struct G24_Config
    {
        public byte nullA;
        public byte nullB;
        public byte nullC;
        public byte channel;
        public uint addr;
    }

}
