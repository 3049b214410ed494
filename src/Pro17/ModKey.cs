/*
 * Holds one mapping entry as flat fields: type, key column and row, mouse button, X and Y, wheel,
 * mode and interval.
 */
using System;

namespace RenraDex.Keyboard.Pro17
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

        /// <summary>
        /// All fields are value types, so the copy shares no state with the source.
        /// </summary>
        public ModKey Clone()
        {
            ModKey m = new ModKey
            {
                type = this.type,
                keyCol = this.keyCol,
                keyRow = this.keyRow,
                mouseButton = this.mouseButton,
                mouseX = this.mouseX,
                mouseY = this.mouseY,
                mouseWheel = this.mouseWheel,
                mode = this.mode,
                interval = this.interval
            };
            return m;
        }
    }
}
