/*
 * The fields line up in order from KEY_PROG_INDEX.KEY_TYPE (6) to KEY_HOT_INTERVAL (16), and each
 * ushort takes two positions.
 */
using System.Management;

namespace RenraDex.Keyboard.Pro84
{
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
