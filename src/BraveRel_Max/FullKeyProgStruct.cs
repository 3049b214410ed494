/*
 * Full key-programming data and page codes. INIT_STRUCT_OFFSET, 8, is the byte count of crcValue
 * plus allStep ahead of the key grid.
 */
using System;

namespace RenraDex.Keyboard.BraveRel_Max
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
        /// The grid is a reference: it is null in a default struct, and copying the struct shares
        /// the same grid.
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
