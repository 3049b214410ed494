/*
 * Holds per-key configuration for a grid of keys. A Key's mode picks which of its mod, prog or
 * media parts applies, and FullKeyProg lays Keys out as a row-by-column grid. ProgKey stores a
 * sequence of steps as parallel arrays, one slot per step. Each Clone copies field by field, so
 * the copy can be edited without touching the original.
 */
using System;


namespace RenraDex.Keyboard.MC65
{
    [Serializable]
    public class ModKey
    {
        public byte type; //类型，0空，1键盘，2鼠标。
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

    [Serializable]
    public class ProgKey
    {
        public const int MAX_PROG_STEP = 600;
        public ushort step;
        public byte isRoll;
        public byte isComboMode;
        public ushort rollDelay;
        public uint[] interval;
        public byte[] type;//类型，0空，1键盘，2鼠标。
        public byte[] keyCol;
        public byte[] keyRow;
        public byte[] mouseButton;
        public byte[] status;

        public int upCnt;
        public int downCnt;
        /// <summary>
        /// Sizes every per-step array to the argument, so index i in each array describes step i.
        /// The step field is not set here, and Clone copies the arrays only once step is above
        /// zero.
        /// </summary>
        public ProgKey(ushort step)
        {
            interval = new uint[step];
            type = new byte[step];
            keyCol = new byte[step];
            keyRow = new byte[step];
            mouseButton = new byte[step];
            status = new byte[step];
        }
        /// <summary>
        /// Leaves every array null. Cloning such an object with step still at zero gives a copy
        /// whose arrays are also null.
        /// </summary>
        public ProgKey()
        {

        }
        public ProgKey Clone()
        {
            var retKey = new ProgKey
            {
                step = step,
                isRoll = isRoll,
                isComboMode = isComboMode,
                rollDelay = rollDelay
            };
            // With step at zero, only the scalar fields are copied and the clone's arrays stay
            // null.
            if (step > 0)
            {
                // Array.Clone makes a new array of the same values, so editing the clone's steps
                // leaves the original unchanged.
                retKey.interval = (uint[])interval.Clone();
                retKey.type = (byte[])type.Clone();
                retKey.keyCol = (byte[])keyCol.Clone();
                retKey.keyRow = (byte[])keyRow.Clone();
                retKey.mouseButton = (byte[])mouseButton.Clone();
                retKey.status = (byte[])status.Clone();
            }
           
            return retKey;
        }
    }

    [Serializable]
    public class MediaKey
    {
        public byte index;
        public byte data;

        public MediaKey Clone()
        {
            return new MediaKey
            {
                index = index,
                data = data
            };
        }

        public MediaKey(byte index, byte data)
        {
            this.index = index;
            this.data = data;
        }

        /// <summary>
        /// Defaults to index 1 with data 0.
        /// </summary>
        public MediaKey()
        {
            index = 1;
            data = 0;
        }
    }

    [Serializable]
    public class Key
    {
        public byte mode;//0 mod, 1 prog, 2 media
        public byte locked;
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;
    }

    [Serializable]
    public class FullKeyProg
    {
        public uint uid;

        public uint allStep;

        public Key[,] key;

        /// <summary>
        /// Builds a 5 by 16 grid. Every cell gets a new Key whose mod, prog and media start out
        /// null.
        /// </summary>
        public FullKeyProg()
        {
            key = new Key[5, 16];
            for (int row = 0; row < 5; row++)
            {
                for (int col = 0; col < 16; col++)
                    key[row, col] = new Key();
            }
        }
        /// <summary>
        /// Same as the default grid but with caller-given dimensions. A zero count gives an empty
        /// grid.
        /// </summary>
        public FullKeyProg(byte row_cnt,byte col_cnt)
        {
            key = new Key[row_cnt, col_cnt];
            for (int row = 0; row < row_cnt; row++)
            {
                for (int col = 0; col < col_cnt; col++)
                    key[row, col] = new Key();
            }
        }
    }
}
