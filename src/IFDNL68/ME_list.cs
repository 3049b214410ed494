/*
 * Holds the data model for per-key settings on a 5-row by 15-column key grid. It consists of a
 * label table for the grid, per-key settings in ME_Key, and step sequences in ME_Custom whose
 * parallel arrays hold a delay, column, row and status for each step. MixEnter owns a full grid of
 * ME_Key objects, and each of those may point at an ME_Custom. ME_CustomStep reads a sequence's
 * arrays and this table to build display rows.
 */
using System;
using RenraDex;
using System.Runtime.CompilerServices;

namespace RenraDex.Keyboard.IFDNL68
{
    public class ME_list
    {
        /// <summary>
        /// Indexed [row, column]. Some cells hold empty strings, and Name in ME_CustomStep returns
        /// whatever string sits at the recorded row and column.
        /// </summary>
        public static readonly string[,] keyStr = new string[5, 15]
        {
            {
                "`",
                "1",
                "2",
                "3",
                "4",
                "5",
                "6",
                "7",
                "8",
                "9",
                "0",
                "-",
                "=",
                "退格",
                "← "
            },
            {
                "Tab",
                "Q",
                "W",
                "E",
                "R",
                "T",
                "Y",
                "U",
                "I",
                "O",
                "P",
                "[",
                "]",
                "\\",
                "Delete"
            },
            {
                "Caps Lock",
                "A",
                "S",
                "D",
                "F",
                "G",
                "H",
                "J",
                "K",
                "L",
                "；",
                "'",
                "",
                "",
                "PgUp"
            },
            {
                "Shift",
                "",
                "Z",
                "X",
                "C",
                "V",
                "B",
                "N",
                "M",
                ",",
                ".",
                "/",
                "",
                "Shift",
                "▲"
            },
            {
                "Ctrl",
                "Win",
                "Alt",
                "",
                "",
                "",
                "Space",
                "",
                "",
                "Alt",
                "FN",
                "Menu",
                "Ctrl",
                "◄",
                "►"
            }
        };

        public ME_list()
        {
        }
    }

    public class ME_Normal
    {
        public byte isCustomRGB = 0;
        public byte r = 0;
        public byte g = 0;
        public byte b = 0;
    }

    [Serializable]
    public class ME_Custom
    {
        public const int MAX_STEP = 800;
        public byte isMulti = 0;
        public byte isRoll = 0;
        public ushort step = 0;
        public uint rollDelay = 0u;
        /// <summary>
        /// delay, col, row and status are parallel arrays: index i in all four describes step i.
        /// </summary>
        public uint[] delay;
        public byte[] col;
        public byte[] row;
        public byte[] status;
        public int downCnt = 0;
        public int upCnt = 0;

        /// <summary>
        /// Sizes all four arrays to the given count. The parameterless constructor leaves them
        /// null, and that is what Clone starts from.
        /// </summary>
        public ME_Custom(ushort step)
        {
            this.delay = new uint[(int)step];
            this.col = new byte[(int)step];
            this.row = new byte[(int)step];
            this.status = new byte[(int)step];
        }

        public ME_Custom()
        {
        }

        /// <summary>
        /// Copies the settings and gives the copy its own array instances, so changing the copy's
        /// elements does not touch this object. When step is 0 the copy's arrays stay null. When
        /// step is positive, this object's arrays must be non-null, or Clone throws
        /// NullReferenceException.
        /// </summary>
        public ME_Custom Clone()
        {
            ME_Custom me_Custom = new ME_Custom();
            me_Custom.isMulti = this.isMulti;
            me_Custom.isRoll = this.isRoll;
            me_Custom.rollDelay = this.rollDelay;
            me_Custom.step = this.step;
            if (this.step > 0)
            {
                me_Custom.delay = (uint[])this.delay.Clone();
                me_Custom.col = (byte[])this.col.Clone();
                me_Custom.row = (byte[])this.row.Clone();
                me_Custom.status = (byte[])this.status.Clone();
            }
            return me_Custom;
        }
    }

    [Serializable]
    public class ME_Key
    {
        public byte locked = 0;
        public byte mode = 0;
        private byte rsvd1 = 0;
        private byte rsvd2 = 0;
        public byte isCustomRGB = 0;
        public byte r = 0;
        public byte g = 0;
        public byte b = 0;
        public ME_Custom custom;
    }

    [Serializable]
    public class MixEnter
    {
        public uint allStep = 0u;
        public byte entireMode = 0;
        public byte entireCustomRGB = 0;
        public byte entireR = 0;
        public byte entireG = 0;
        public byte entireB = 0;
        /// <summary>
        /// Dimensioned [15, 5] with the 15-wide index first, which is the reverse of keyStr's [5,
        /// 15] order.
        /// </summary>
        public ME_Key[,] key;

        public MixEnter()
        {
            // Every cell gets its own ME_Key, so the grid holds no nulls after construction, but
            // each key's custom field is still null.
            this.key = new ME_Key[15, 5];
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    this.key[i, j] = new ME_Key();
                }
            }
        }
    }
}
