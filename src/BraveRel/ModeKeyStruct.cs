/*
 * Mod page codes and the 12-byte Mod key setting. Its fields follow KEY_PROG_INDEX from KEY_TYPE
 * (6) on, so mouseX at struct offset 4 is report byte 10 and interval at 10 is byte 16.
 */
namespace RenraDex.Keyboard.BraveRel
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
