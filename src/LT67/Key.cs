/*
 * CBKProgStruct and FullKeyProgStruct each begin with an 8-byte header, the CBKP_OFFSET and
 * FKP_OFFSET values, followed by a key array reference. CBKProgStruct111 has the same header, with
 * is_enabled in place of nullA, and no array. CBKStruct puts five UInt32 trig_key_row fields
 * between media and mod.
 */
using System;
using System.Windows;

namespace RenraDex.Keyboard.LT67 {
    #region KEY

    #region PROG

    /// <summary>
    /// cbk_m1
    /// </summary>
    #region CBK
    public struct CBKProgStruct
    {
        public UInt32 crc_value;
        public UInt16 allStep;

        public byte nullA;
        public byte key_cnt;
        public CBKStruct[] key;
    }

    public struct CBKProgStruct111
    {
        public UInt32 crc_value;
        public UInt16 allStep;

        public byte is_enabled;
        public byte key_cnt;
    }



    public struct CBKStruct
    {
        public byte is_actived;

        public byte mode;

        public MediaKeyStruct media;

        public UInt32 trig_key_row0;
        public UInt32 trig_key_row1;
        public UInt32 trig_key_row2;
        public UInt32 trig_key_row3;
        public UInt32 trig_key_row4;

        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    }
    #endregion
    #endregion

    #region FKP
    public struct FullKeyProgStruct {
        public UInt32 crcValue;
        public UInt32 allStep;
        public KeyStruct[,] key;
    }

    #endregion
    #endregion
}
