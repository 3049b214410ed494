using System;

namespace RenraDex.Keyboard.LT67 {
    /// <summary>
    /// Order follows the device packet from DEV_MODE onward, so changing it shifts every field
    /// after it.
    /// </summary>
    public struct DevCfg {
        public byte devPlexConfig;
        public byte keyMemNum;
        public byte bright;
        public byte light_mode;
        public byte circleBright;
        public byte circleSync;
        public byte multiPlexConfig;
        public byte keyDelay;

        public UInt16 meArgbSpeed;
        public UInt16 meSpreadSpeed;
        public byte mtBreathSpeed;
        public byte mtGradientSpeed;
        public byte multiPlexConfig2;
        public byte multiPlexConfig3;
    }
    /// <summary>
    /// Three padding bytes keep channel just ahead of the aligned 32-bit addr.
    /// </summary>
    public struct G24_Config {
        public byte nullA;
        public byte nullB;
        public byte nullC;
        public byte channel;
        public UInt32 addr;
    }
}
