/*
 * Mod page codes and a 12-byte Mod key setting: four single bytes, 16-bit mouse values at 4 and 6,
 * two more bytes, then the interval at 10.
 */
namespace RenraDex.Keyboard.MixSe64
{
    public enum ModModePageCmd
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,

        CLOSE = 0x1F,
    }

    public struct ModeKeyStruct
    {
        public byte type;
        public byte keyRow;
        public byte keyCol;
        public byte mouseButton;
        public ushort mouseX;
        public ushort mouseY;
        public byte mouseWheel;
        public byte mode;
        public ushort interval;
    }
}
