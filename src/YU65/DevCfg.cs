/*
 * Device settings in DEV_INDEX order, 16 bytes. For example, meArgbSpeed at struct offset 8 lines
 * up with ME_ARGB_SPEED at packet offset 10.
 */
namespace RenraDex.Keyboard.YU65
{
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

}
