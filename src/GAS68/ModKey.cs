/*
 * Holds one serializable set of key, mouse and timing values as public fields, and Clone copies
 * all nine into a new instance.
 */
namespace RenraDex.Keyboard.GAS68
{
    [System.Serializable]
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
        /// Every field is a value type, so the copy shares no state with the source. Any new field
        /// must be listed here too, or Clone leaves it at its default.
        /// </summary>
        public ModKey Clone()
        {
            return new ModKey()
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
