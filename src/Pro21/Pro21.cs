using System;

namespace RenraDex.Keyboard.Pro21
{
    /// <summary>
    /// Bytes 6..11 of a Prog key row (KEY_PROG_INDEX.KEY_STEP..KEY_ROLL_DELAY).
    /// </summary>
    public struct ProgKeyStruct
    {
        public UInt16 step;
        public byte isRoll;
        public byte nullA;
        public UInt16 rollDelay;
    }

    /// <summary>
    /// Bytes 6..9 of a Media key row (KEY_PROG_INDEX.MEIDA_*).
    /// </summary>
    public struct MediaKeyStruct
    {
        public byte index;
        public byte data;
        public byte is_up_clear;
        public byte nullA;
    }

    /// <summary>
    /// ME_INDEX.IS_ROLL..STEP of a custom MixEnter key, laid out as ME_Custom's fixed fields.
    /// </summary>
    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;
        public UInt16 step;
        public UInt32 rollDelay;
    }

    /// <summary>
    /// The ME_INIT reply: crc, all steps, the whole-keypad settings, then ME_KeyStruct[4, 6].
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
    /// One MixEnter cell, the class form of ME_KeyStruct.
    /// </summary>
    [Serializable]
    public class ME_Key
    {
        public byte locked;
        public byte mode;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ME_Custom custom;
    }
}
