/*
 * One mod key action, 12 bytes packed.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ModeKeyStruct
    {
        public byte type;                   //当为KEY时依次为1+4+8+16 ；FN为32+64+128+256=480
        public byte keyRow;
        public byte keyCol;
        /// <summary>
        /// In KEY_PROG_INDEX packets, the key fields sit at their struct offset plus 9. The mouse
        /// fields from here on sit at plus 7, so mouseX at 4 goes to 11.
        /// </summary>
        public byte mouseButton;
        public ushort mouseX;
        public ushort mouseY;
        public byte mouseWheel;
        public byte mode;
        public ushort interval;
    }
}
