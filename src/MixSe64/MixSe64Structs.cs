using System;

namespace RenraDex.Keyboard.MixSe64
{
    /// <summary>
    /// KEY_PROG_INDEX.KEY_STEP..KEY_ROLL_DELAY of a Prog key: the fixed fields of ProgKey.
    /// </summary>
    public struct ProgKeyStruct
    {
        public UInt16 step;
        public byte isRoll;
        public byte nullA;
        public UInt16 rollDelay;
    }

    /// <summary>
    /// ME_INDEX.IS_ROLL..ROLL_DELAY of a custom MixEnter key (ROLL_DELAY four bytes): ME_Custom's fixed fields.
    /// </summary>
    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;
        public UInt16 step;
        public UInt32 rollDelay;
    }

    /// <summary>
    /// ME_INIT reply: a 12-byte header (ME_OFFSET.INIT_STRUCT_OFFSET), then the key cells.
    /// </summary>
    public struct MixEnterStruct
    {
        public UInt32 crc_value;
        public UInt16 allStep;
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        public byte nullA;
        public ME_KeyStruct[,] key;
    }

    /// <summary>
    /// A recorded step's state (ProgKey.status, ME_Custom.status): 0 up, 1 down.
    /// </summary>
    public enum KEY_DEV_ACT
    {
        UP = 0,
        DOWN = 1
    }

    public struct MB_Associate
    {
        public byte mode;
        public byte nullA;
        public byte nullB;
        public byte nullC;
    }

    /// <summary>
    /// One MixEnter cell, field for field as ME_KeyStruct.
    /// </summary>
    [Serializable]
    public class ME_Key
    {
        public byte locked;
        public byte mode;
        public byte nullA;
        public byte nullB;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ME_Custom custom;
    }
}
