/*
 * Holds full key-programming data and its page commands. INIT_STRUCT_OFFSET (8) equals the bytes
 * that crcValue and allStep take before the key array.
 */
using System;

namespace RenraDex.Keyboard.BraveRel
{
    public enum FKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 0x08
    }

    public struct FullKeyProgStruct
    {
        public UInt32 crcValue;
        public UInt32 allStep;
        /// <summary>
        /// An array reference: default(FullKeyProgStruct) holds null here, and copies of the struct
        /// share one array.
        /// </summary>
        public KeyStruct[,] key;
    }

    public enum FullKeyProgPageCmd
    {
        OPEN = 0x10,
        MOD,
        PROG,
        RESET,
        LOCK,
        SELECTOR_RETURN,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER,
        CLOSE = 0x1F,
    }
}
