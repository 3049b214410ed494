/*
 * Defines the data behind mixed key entries: a static 6-by-21 label table, an RGB setting, a
 * custom step sequence kept in parallel per-step arrays, and a container with a 21-by-6 grid of
 * ME_Key objects plus mode and colour bytes for the whole layout. ME_CustomStep reads the
 * ME_Custom arrays and turns each row and col pair into a label through ME_list.keyStr.
 */
using System;
using Strings = ObfuscatorRuntime.HiddenStrings;

namespace RenraDex.Keyboard.SK108
{
    public class ME_list
    {
        /// <summary>
        /// Indexed [row, col] with 6 rows of 21 columns each, so row must be 0 to 5 and col 0 to
        /// 20, or indexing throws IndexOutOfRangeException. Empty strings mark positions with no
        /// label, so a lookup there yields an empty name rather than an error. The table is built
        /// once, when the class is first used.
        /// </summary>
        public static readonly string[,] keyStr = new string[,]
        {
            {
                Strings.Get(19046),
                "",
                Strings.Get(19056),
                Strings.Get(19064),
                Strings.Get(19072),
                Strings.Get(19080),
                Strings.Get(19088),
                Strings.Get(19096),
                Strings.Get(19104),
                Strings.Get(19112),
                Strings.Get(19120),
                Strings.Get(19128),
                Strings.Get(19138),
                Strings.Get(19148),
                Strings.Get(35368),
                Strings.Get(19328),
                Strings.Get(35378),
                Strings.Get(35392),
                Strings.Get(35400),
                Strings.Get(35408),
                Strings.Get(35416)
            },
            {
                Strings.Get(19216),
                Strings.Get(19222),
                Strings.Get(1086),
                Strings.Get(19228),
                Strings.Get(4806),
                Strings.Get(6026),
                Strings.Get(19234),
                Strings.Get(19240),
                Strings.Get(19246),
                Strings.Get(19252),
                Strings.Get(4800),
                Strings.Get(3516),
                Strings.Get(19258),
                Strings.Get(19264),
                Strings.Get(19168),
                Strings.Get(19630),
                Strings.Get(19190),
                Strings.Get(19276),
                Strings.Get(19286),
                Strings.Get(19300),
                Strings.Get(19314)
            },
            {
                Strings.Get(19338),
                Strings.Get(19348),
                Strings.Get(19354),
                Strings.Get(19360),
                Strings.Get(19366),
                Strings.Get(19372),
                Strings.Get(19378),
                Strings.Get(19384),
                Strings.Get(19390),
                Strings.Get(19396),
                Strings.Get(19402),
                Strings.Get(19408),
                Strings.Get(19414),
                Strings.Get(19420),
                Strings.Get(19158),
                Strings.Get(19790),
                Strings.Get(19178),
                Strings.Get(19426),
                Strings.Get(19440),
                Strings.Get(19454),
                Strings.Get(19468)
            },
            {
                Strings.Get(19496),
                Strings.Get(19508),
                Strings.Get(19514),
                Strings.Get(19520),
                Strings.Get(19526),
                Strings.Get(19532),
                Strings.Get(19538),
                Strings.Get(19544),
                Strings.Get(19550),
                Strings.Get(19556),
                Strings.Get(19562),
                Strings.Get(19568),
                "",
                Strings.Get(19574),
                "",
                "",
                "",
                Strings.Get(19588),
                Strings.Get(19602),
                Strings.Get(19616),
                ""
            },
            {
                Strings.Get(19642),
                "",
                Strings.Get(19660),
                Strings.Get(19666),
                Strings.Get(19672),
                Strings.Get(19678),
                Strings.Get(19684),
                Strings.Get(19690),
                Strings.Get(19696),
                Strings.Get(19702),
                Strings.Get(17728),
                Strings.Get(19708),
                "",
                Strings.Get(19714),
                "",
                Strings.Get(19732),
                "",
                Strings.Get(19738),
                Strings.Get(19752),
                Strings.Get(19766),
                Strings.Get(19780)
            },
            {
                Strings.Get(19800),
                Strings.Get(19816),
                Strings.Get(19830),
                "",
                "",
                "",
                Strings.Get(19844),
                "",
                "",
                "",
                Strings.Get(19858),
                Strings.Get(19888),
                Strings.Get(19942),
                Strings.Get(19872),
                Strings.Get(19896),
                Strings.Get(19902),
                Strings.Get(19908),
                Strings.Get(19914),
                "",
                Strings.Get(19928),
                ""
            },
        };
    }

    /// <summary>
    /// Four bytes with no behaviour; r, g and b each range from 0 to 255.
    /// </summary>
    public class ME_Normal
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }

    /// <summary>
    /// Stores a sequence as parallel arrays: for step index k, delay[k], col[k], row[k] and
    /// status[k] describe the same step, so all four must keep the same length.
    /// </summary>
    [Serializable]
    public class ME_Custom
    {
        public byte isMulti;
        public byte isRoll;
        /// <summary>
        /// Count of valid entries in the arrays; Clone uses it to decide whether to copy them.
        /// </summary>
        public ushort step;
        public uint rollDelay;
        public uint[] delay;
        public byte[] col;
        public byte[] row;
        public byte[] status;
        public int downCnt;
        public int upCnt;
        /// <summary>
        /// Upper bound on steps, kept as a constant; the constructor does not check it, and a
        /// ushort step allows up to 65535.
        /// </summary>
        public const int MAX_STEP = 800;

        /// <summary>
        /// Allocates all four arrays with length step but leaves the step field at 0; for example,
        /// new ME_Custom(3) gives arrays of length 3 while step reads 0 until it is assigned.
        /// </summary>
        public ME_Custom(ushort step)
        {
            this.delay = new uint[(int)step];
            this.col = new byte[(int)step];
            this.row = new byte[(int)step];
            this.status = new byte[(int)step];
        }

        /// <summary>
        /// Leaves every array null; Clone starts from this form.
        /// </summary>
        public ME_Custom()
        {
        }

        /// <summary>
        /// Returns a copy whose arrays are separate from the source's, because Array.Clone copies
        /// value-type elements, so editing the copy's delay does not touch the original. When step
        /// is 0, the copy's arrays stay null even if the source has arrays. downCnt and upCnt are
        /// not copied, so they read 0.
        /// </summary>
        public ME_Custom Clone()
        {
            ME_Custom me = new ME_Custom();
            me.isMulti = this.isMulti;
            me.isRoll = this.isRoll;
            me.rollDelay = this.rollDelay;

            me.step = this.step;
            if (this.step > 0)
            {
                me.delay = (uint[])(this.delay.Clone());
                me.col = (byte[])(this.col.Clone());
                me.row = (byte[])(this.row.Clone());
                me.status = (byte[])(this.status.Clone());
            }
            return me;
        }
    }

    [Serializable]
    public class MixEnter
    {
        public uint allStep;
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        public ME_Key[,] key;

        public MixEnter()
        {
            // The first index runs 0 to 20 and the second 0 to 5, the reverse of FullKeyProg's
            // 6-by-21 grid; every cell gets its own ME_Key, so none is null.
            this.key = new ME_Key[21, 6];
            for (int i = 0; i < 21; ++i)
            {
                for (int j = 0; j < 6; ++j)
                    this.key[i, j] = new ME_Key();
            }
        }
    }
}
