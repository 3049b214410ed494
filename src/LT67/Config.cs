/*
 * Three filler bytes before channel place the UInt32 addr at offset 4.
 */
using System;

namespace RenraDex.Keyboard.LT67 {
    public struct G24_Config {
        public byte nullA;
        public byte nullB;
        public byte nullC;
        public byte channel;
        public UInt32 addr;
    }
}
