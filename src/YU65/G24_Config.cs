/*
 * Three pad bytes, a channel and a 32-bit address.
 */
namespace RenraDex.Keyboard.YU65
{
    public struct G24_Config
    {
        public byte nullA;
        public byte nullB;
        public byte nullC;
        public byte channel;
        public uint addr;
    }
}
