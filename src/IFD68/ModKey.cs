using System;

namespace RenraDex.Keyboard.IFD68
{
    /// <summary>
    /// A non-programmed key action. type is 0 for keyboard, 1 for mouse and 2 for wheel. keyRow and
    /// keyCol apply when type is 0. The mouse fields apply when type is 1 or 2.
    /// </summary>
    [Serializable]
    public class ModKey
    {
        public byte type;               // 0 键盘，1 鼠标, 2 滚轮
        public byte keyCol;
        public byte keyRow;
        public byte mouseButton;
        public ushort mouseX;
        public ushort mouseY;
        public byte mouseWheel;

        public byte mode;
        public ushort interval;

        /// <summary>
        /// Every field is a value type, so the copy shares nothing with the source. Any field added
        /// to the class must also be copied here, or the clone will silently get its default value.
        /// </summary>
        public ModKey Clone()
        {
            ModKey newModKey = new ModKey();
            newModKey.type = this.type;
            newModKey.keyCol = keyCol;
            newModKey.keyRow = keyRow;
            newModKey.mouseButton = mouseButton;
            newModKey.mouseX = mouseX;
            newModKey.mouseY = mouseY;
            newModKey.mouseWheel = mouseWheel;
            newModKey.mode = mode;
            newModKey.interval = interval;
            return newModKey;
        }
    }
}
