using System;

namespace RenraDex.Keyboard.SK98
{
    [Serializable]
    public class ModKey
    {
        // mod key, *start
        public byte type;           //  0: key, 1:mouse, 2: mod
        public byte keyCol;         // key col
        public byte keyRow;         // key row
        // mod key, mouse button
        public byte mouseButton;
        // mod key, mouse move cordinates
        public ushort mouseX;
        public ushort mouseY;
        // mod key, mouse wheel
        public byte mouseWheel;
        // mod key, cycle config
        public byte mode;               //  KEY_MODE
        /// <summary>
        /// Example: interval 50 means 500 ms.
        /// </summary>
        public ushort interval;         // unit 10ms

        /// <summary>
        /// Every field is a value type, so this copy shares no state with the source.
        /// </summary>
        public ModKey Clone()
        {
            return new ModKey { type = type, keyCol = keyCol, keyRow = keyRow,
                                mouseButton = mouseButton, 
                                mouseX = mouseX, mouseY = mouseY, 
                                mouseWheel = mouseWheel,
                                mode = mode, interval = interval
            };
        }
    }
}
