/*
 * Display-name and data tables for a 4 by 6 key grid with lighting settings. ME_list gives a
 * localized name for each grid position. ME_Normal holds a custom-colour flag and one RGB colour.
 * ME_Custom stores a recorded step sequence as parallel arrays, and it copies the same way ProgKey
 * does. MixEnter holds the grid-wide mode and colour and fills every cell of its key grid at
 * construction.
 */
using System;

namespace RenraDex.Keyboard.Pro21
{
    public class ME_list
    {
        /// <summary>
        /// Six rows of four names; an empty string marks a position that has no name.
        /// </summary>
        public static readonly string[,] keyStr = new string[,]  {
            {            
                StringTable.Get(19046),
                StringTable.Get(19338),
                StringTable.Get(19888),
                StringTable.Get(19264)
            },
            {
                StringTable.Get(19276),
                StringTable.Get(19708),
                StringTable.Get(90584),
                StringTable.Get(3516)
            },
            {
                StringTable.Get(19240),
                StringTable.Get(19246),
                StringTable.Get(19252),
                ""
            },
            {
                StringTable.Get(4806),
                StringTable.Get(6026),
                StringTable.Get(19234),
                StringTable.Get(4230)
            },
            {
                StringTable.Get(19222),
                StringTable.Get(1086),
                StringTable.Get(19228),
                ""
            },
            {
                StringTable.Get(4800),
                "",
                StringTable.Get(17728),
                StringTable.Get(19780)
            }
        };
    }
    #region NormalMode
    public class ME_Normal
    {
        /// <summary>
        /// A flag byte followed by one colour as separate red, green and blue bytes.
        /// </summary>
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }
    #endregion
    #region Custom
    [Serializable]
    public class ME_Custom
    {
        /// <summary>
        /// Upper bound on steps; this class does not check it.
        /// </summary>
        public const int MAX_STEP = 800;
        public byte isMulti;//1;
        public byte isRoll;//1;
        public UInt16 step;//if isMulti ==0 step=1;
        public UInt32 rollDelay;//if isMulti == 0 rollDelay = 0
        /// <summary>
        /// delay, col, row and status are parallel arrays indexed by step, so they must stay the
        /// same length.
        /// </summary>
        public UInt32[] delay;
        public byte[] col;
        public byte[] row;
        public byte[] status;//0 down 1 up
        public int downCnt;
        public int upCnt;
        
        /// <summary>
        /// Sizes the four arrays, but leaves step at 0 until a caller sets it.
        /// </summary>
        public ME_Custom(ushort step)
        {
            this.delay = new uint[step];
            this.col = new Byte[step];
            this.row = new Byte[step];
            this.status = new Byte[step];
        }
        public ME_Custom()
        { }

        public ME_Custom Clone()
        {
            ME_Custom key = new ME_Custom();
            key.isMulti = this.isMulti;
            key.isRoll = this.isRoll;
            key.rollDelay = this.rollDelay;
            key.downCnt = this.downCnt;
            key.upCnt = this.upCnt;
            key.step = this.step;
            // When step is 0 the copy's arrays stay null; otherwise each array is copied element
            // by element.
            if (this.step > 0)
            {
                key.delay = (uint[])this.delay.Clone();
                key.col = (byte[])this.col.Clone();
                key.row = (byte[])this.row.Clone();
                key.status = (byte[])this.status.Clone();
            }
            return key;
        }
    }
    #endregion
    [Serializable]
    public class MixEnter
    {
        public UInt32 allStep;//the step count can sotre
        /// <summary>
        /// Grid-wide mode and RGB fields, stored as bytes; nothing in this class reads or checks
        /// them.
        /// </summary>
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;

        public ME_Key[,] key;

        public MixEnter()
        {
            // Sized 4 by 6, the reverse of ME_list.keyStr's 6 by 4, and every cell receives its
            // own new instance.
            this.key = new ME_Key[4, 6];
            for (int i = 0; i < 4; ++i)
            {
                for (int j = 0; j < 6; ++j)
                {
                    this.key[i, j] = new ME_Key();
                }
            }
        }
    }
}
