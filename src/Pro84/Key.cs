using System;

namespace RenraDex.Keyboard.Pro84
{
    [Serializable]
    public class ProgKey
    {
        /// <summary>
        /// Upper bound on steps for one programmed key; the constructor below does not enforce it.
        /// </summary>
        public const int MAX_PROG_STEP = 600;
        public UInt16 step;
        public Byte isRoll;
        public UInt16 rollDelay;
        public UInt32[] interval;
        public Byte[] type;
        public Byte[] keyCol;
        public Byte[] keyRow;
        public Byte[] mouseButton;
        public Byte[] status;
        public Int32 upCnt;
        public Int32 downCnt;

        /// <summary>
        /// Sizes the six per-step arrays to the step count but leaves the step field at zero;
        /// callers must set step themselves or Clone will skip the arrays.
        /// </summary>
        public ProgKey(UInt16 step)
        {
            interval = new UInt32[step];
            type = new Byte[step];
            keyCol = new Byte[step];
            keyRow = new Byte[step];
            mouseButton = new Byte[step];
            status = new Byte[step];
        }

        /// <summary>
        /// Leaves every array null, so an instance made this way must have its arrays assigned
        /// before ProgStep reads them.
        /// </summary>
        public ProgKey() { }

        public ProgKey Clone()
        {
            ProgKey tempKey = new ProgKey
            {
                step = step,
                isRoll = isRoll,
                rollDelay = rollDelay
            };
            // With step at zero the clone keeps null arrays rather than copying, which also avoids
            // calling Clone on arrays that may be null.
            if (step > 0)
            {
                tempKey.interval = (UInt32[])interval.Clone();
                tempKey.type = (Byte[])type.Clone();
                tempKey.keyCol = (Byte[])keyCol.Clone();
                tempKey.keyRow = (Byte[])keyRow.Clone();
                tempKey.mouseButton = (Byte[])mouseButton.Clone();
                tempKey.status = (Byte[])status.Clone();
            }
            return tempKey;
        }
    }

    [Serializable]
    public class MediaKey
    {
        public Byte index;
        public Byte data;
        public Byte is_up_clear;

        public MediaKey Clone()
        {
            return new MediaKey
            {
                index = index,
                data = data,
                is_up_clear = is_up_clear,
            };
        }
    }

    [Serializable]
    public class Key
    {
        public Byte mode;                              //键盘按键当前模式
        public Byte locked;                            //此键是否被锁定
        public ModKey mod;                             //键盘宏编程模式的按键
        public ProgKey prog;                           //键盘直接编程的按键
        public MediaKey media;                         //媒体按键
    }

    /// <summary>
    /// Holds settings for the whole board as a 6 by 15 grid of keys, matching the row and column
    /// values of VK_TO_INDEX for physical keys.
    /// </summary>
    [Serializable]
    public class FullKeyProg
    {
        public uint allStep;
        public Key[,] key;

        public FullKeyProg()
        {
            key = new Key[6, 15];
            for (int i = 0; i < 6; i++)
                for (int j = 0; j < 15; j++)
                {
                    // Each Key starts with mod, prog and media null; they must be filled in before
                    // use.
                    key[i, j] = new Key();
                }
        }
    }

    /// <summary>
    /// A remapped key's mode byte (ModKey.mode, Key.mode): its own key, another key or mouse action,
    /// or a hot key that repeats at its interval.
    /// </summary>
    public enum KeyMode : byte
    {
        Normal = 0,
        Fixed = 1,
        HotKey = 2,
    }

    /// <summary>What a ModKey sends: a key of the board (row/col) or a mouse action.</summary>
    public enum KeyType : byte
    {
        Keyboard = 0,
        Mouse = 1,
    }
}
