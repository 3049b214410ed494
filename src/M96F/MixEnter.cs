/*
 * Defines per-key colour data: a name table for the key grid, the step sequence of a custom
 * effect, the settings of one key and the whole-board record. MixEnter holds the whole-board mode
 * and colour plus a grid of ME_Key. Each ME_Key may point to an ME_Custom, whose parallel arrays
 * give a row, column, status and delay for each step. ME_list.keyStr supplies the names that
 * ME_CustomStep shows for those row and column pairs.
 */
using System;
using RenraDex.Util;

namespace RenraDex.Keyboard.M96F
{
    public class ME_list
    {
        /// <summary>
        /// Indexed [row, col] with 6 rows of 18 columns. The placeholder 无 fills positions with no
        /// key, including all of row 0 and the tails of the shorter rows. Names repeat, for example
        /// Alt and Ctrl both appear twice in row 5, so a name does not identify a unique position.
        /// </summary>
        public static readonly string[,] keyStr =
        {
            {
                "无",
                "无",
                "无",
                "无",
                "无",
                "无",
                "无",
                "无",
                "无",
                "无",
                "无",
                "无",
                "无",
                "无",
                "无",
                "无",
                "无",
                "无"
            },
            {
                "~", 
                "!", 
                "@",
                "#", 
                "$",
                "%", 
                "^", 
                "&", 
                "*",
                "(",
                ")",
                "-",
                "+",
                "BackSpace",
                "Insert",
                "Home",
                "Page Up",
                "无"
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
                "|",
                "Delete",
                "End",
                "Page Down",
                "无"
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
                ":",
                "\'",
                "Enter",
                "无",
                "无",
                "无",
                "无",
                "无"
            },
            {
                "←Shift",
                "无",
                "Z",
                "X",
                "C",
                "V",
                "B",
                "N",
                "M",
                "<",
                ">",
                "?",
                "Shift→",
                "↑",
                "无",
                "无",
                "无",
                "无"
            },
            {
                "Ctrl",
                "Win",
                "Alt",
                "Space",
                "无",
                "无",
                "无",
                "无",
                "无",
                "无",
                "无",
                "Alt",
                "Fn",
                "Menu",
                "Ctrl",
                "←",
                "↓",
                "→"
            }
        };     
    }

    /// <summary>
    /// Groups the colour choice on its own, with the same fields that ME_Key carries directly.
    /// </summary>
    public class ME_Normal
    {
        public byte isCustomRGB;//是否为自定义颜色
        public byte r, g, b;//三色值
    }

    [Serializable]
    public class ME_Custom
    {
        /// <summary>
        /// A step ceiling exposed as a constant; neither constructor checks against it.
        /// </summary>
        public const int MAX_STEP = 800;

        public byte isMulti;//是否为多色
        public byte isRoll;//是否为彩虹效果
        public ushort step;//步数
        public uint rollDelay;//延时(ms)
        /// <summary>
        /// delay, col, row and status are parallel arrays with one entry per step. Each must hold
        /// at least step entries for the step views to index them.
        /// </summary>
        public uint[] delay;
        public byte[] col;
        public byte[] row;
        public byte[] status;
        public int downCnt;
        public int upCnt;

        /// <summary>
        /// Copies the flags and counters. The four arrays are duplicated only when step is above
        /// zero, which lets the clone be edited without touching this instance. With step 0 the
        /// clone's arrays stay null, even if this instance has them.
        /// </summary>
        public ME_Custom Clone()
        {
            ME_Custom clone     = new ME_Custom();
            clone.isMulti  = this.isMulti;
            clone.isRoll        = this.isRoll;
            clone.rollDelay     = this.rollDelay;
            clone.step          = this.step;
            clone.downCnt       = this.downCnt;
            clone.upCnt         = this.upCnt;
            if (this.step > 0)
            {
                clone.delay     = (uint[])this.delay.Clone();
                clone.col       = (byte[])this.col.Clone();
                clone.row       = (byte[])this.row.Clone();
                clone.status    = (byte[])this.status.Clone();
            }
            return clone;
        }


        /// <summary>
        /// Sizes the four arrays to step but leaves the step field at 0. The caller must set it
        /// before Clone will copy the arrays.
        /// </summary>
        public ME_Custom(ushort step)
        {
            this.delay          = new uint[step];
            this.col            = new byte[step];
            this.row            = new byte[step];
            this.status         = new byte[step];
        }


        /// <summary>
        /// Leaves every array null and all counters at zero.
        /// </summary>
        public ME_Custom()
        { }
    }

    /// <summary>
    /// 一个键
    /// </summary>
    [Serializable]
    public class ME_Key
    {
        public byte locked;//是否锁上
        public byte mode;
        private byte _nullA;
        private byte _nullB;
        public byte isCustomRGB;//是否为自定义颜色
        public byte r, g, b;//三色值
        /// <summary>
        /// May be null; this class never creates it.
        /// </summary>
        public ME_Custom custom;//自定义数据
    }

    /// <summary>
    /// 多彩键
    /// </summary>
    [Serializable]
    public class MixEnter
    {
        public uint uid;
        public uint allStep;
        public byte entireMode;//整体模式
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        /// <summary>
        /// The grid is sized 18 by 6, so the first index runs to 17. This is the reverse of the [6,
        /// 18] layout of ME_list.keyStr.
        /// </summary>
        public ME_Key[,] key;

        public MixEnter()
        {
            // uid gets a fixed value at construction, while the whole-board mode and colour fields
            // stay zero.
            this.uid     = 0x70002;
            this.key     = new ME_Key[18, 6];
            // Every cell gets its own zeroed ME_Key, with custom left null.
            for (int r = 0; r < 18; r++)
            {
                for (int c = 0; c < 6; c++)
                {
                    this.key[r, c] = new ME_Key();
                }
            }
        }
    }
}
