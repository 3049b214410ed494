/*
 * MixEnterStruct starts with a 12-byte header, equal to ME_OFFSET.INIT_STRUCT_OFFSET, followed by
 * a two-dimensional ME_KeyStruct array. The array field is a reference, so copying the struct
 * shares the same key array. Each ME_KeyStruct is 8 bytes of flags and colour followed by an
 * ME_CustomStruct.
 */
using System;
using System.Windows;

namespace RenraDex.Keyboard.LT64 {
    public struct MixEnterStruct {
        public UInt32 crc_value;
        public UInt16 allStep;

        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        byte nullD;

        public ME_KeyStruct[,] key;
    }

    public struct ME_KeyStruct {
        public byte locked;
        public byte mode;
        public byte nullA;
        public byte nullB;

        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;

        public ME_CustomStruct custom;
    }

    /// <summary>
    /// isMulti, isRoll, step (2 bytes) and rollDelay (4 bytes) fill 8 bytes, and four private
    /// UInt32 fields add 16 more.
    /// </summary>
    public struct ME_CustomStruct {
        public byte isMulti;

        public byte isRoll;
        public UInt16 step;
        public UInt32 rollDelay;
        private UInt32 seq;
        private UInt32 nullA;
        private UInt32 nullB;
        private UInt32 nullC;
    }

    public enum ME_CustomPageCMD {
        OPEN=0x10,
        SAVE=0x11,
        RECORD=0x12,
        COMPLETE=0x13,
        MOUSE_HOOK_PAUSE = 0x14,
        MOUSE_HOOK_RESUME = 0x15,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,
        CLOSE = 0x1F
    };
}
