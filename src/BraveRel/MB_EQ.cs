/*
 * EQ page codes and the EQ settings block.
 */
using System;

namespace RenraDex.Keyboard.BraveRel
{
    public enum MB_EqPageCmd
    {
        OPEN = 0x10,
        /// <summary>
        /// Sits below OPEN at 0x01. EQ_EXT_RESET (0x1E) takes the value that other page enums give
        /// SUB_CLOSE_OVER.
        /// </summary>
        SET_RECORD_DEVICE = 0x01,
        EQ_EXT_RESET = 0x1E,
        CLOSE = 0x1F,

        TEST_ADD = 224
    }

    public struct MB_Eq
    {
        public byte mode;
        public byte fre_num;
        public UInt16 stream_speed;
        public UInt16 spec_speed;
        /// <summary>
        /// Keeps main_gain at byte 7, after the speeds at 2–5. The six signed spec gains fill bytes
        /// 8–13, so the block takes 14 bytes.
        /// </summary>
        public byte nullA;
        public sbyte main_gain;
        public sbyte spec_gain1;
        public sbyte spec_gain2;
        public sbyte spec_gain3;
        public sbyte spec_gain4;
        public sbyte spec_gain5;
        public sbyte spec_gain6;
    }
}
