/*
 * One macro-mode key action: a grid cell or mouse button, mouse coordinates and wheel value, a
 * mode byte and a delay interval. Clone copies every field into a new instance; all are value
 * types, so the copy is fully independent.
 */
using System;

namespace RenraDex.Keyboard.SK87
{
    [Serializable]
    public class ModKey
    {
        public byte type;
        public byte keyCol;
        public byte keyRow;
        public byte mouseButton;
        public ushort mouseX;
        public ushort mouseY;
        public byte mouseWheel;
        public byte mode;
        public ushort interval;

        public ModKey Clone()
        {
            return new ModKey
            {
                type = type,
                keyCol = keyCol,
                keyRow = keyRow,
                mouseButton = mouseButton,
                mouseX = mouseX,
                mouseY = mouseY,
                mouseWheel = mouseWheel,
                mode = mode,
                interval = interval
            };
        }
    }
}
