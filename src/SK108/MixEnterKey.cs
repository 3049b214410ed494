using System;
using Strings = MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8;

namespace RenraDex.Keyboard.SK108
{
    public class ME_list
    {
        /// <summary>
        /// Names indexed as [row, column], 6 rows by 21 columns; empty entries mark grid cells with
        /// no key. Note this is the transpose of MixEnter.key, which is sized [21, 6].
        /// </summary>
        public static readonly string[,] keyStr = new string[,]
        {
            {
                Strings.qW4ph6tM0oa(19046),
                "",
                Strings.qW4ph6tM0oa(19056),
                Strings.qW4ph6tM0oa(19064),
                Strings.qW4ph6tM0oa(19072),
                Strings.qW4ph6tM0oa(19080),
                Strings.qW4ph6tM0oa(19088),
                Strings.qW4ph6tM0oa(19096),
                Strings.qW4ph6tM0oa(19104),
                Strings.qW4ph6tM0oa(19112),
                Strings.qW4ph6tM0oa(19120),
                Strings.qW4ph6tM0oa(19128),
                Strings.qW4ph6tM0oa(19138),
                Strings.qW4ph6tM0oa(19148),
                Strings.qW4ph6tM0oa(35368),
                Strings.qW4ph6tM0oa(19328),
                Strings.qW4ph6tM0oa(35378),
                Strings.qW4ph6tM0oa(35392),
                Strings.qW4ph6tM0oa(35400),
                Strings.qW4ph6tM0oa(35408),
                Strings.qW4ph6tM0oa(35416)
            },
            {
                Strings.qW4ph6tM0oa(19216),
                Strings.qW4ph6tM0oa(19222),
                Strings.qW4ph6tM0oa(1086),
                Strings.qW4ph6tM0oa(19228),
                Strings.qW4ph6tM0oa(4806),
                Strings.qW4ph6tM0oa(6026),
                Strings.qW4ph6tM0oa(19234),
                Strings.qW4ph6tM0oa(19240),
                Strings.qW4ph6tM0oa(19246),
                Strings.qW4ph6tM0oa(19252),
                Strings.qW4ph6tM0oa(4800),
                Strings.qW4ph6tM0oa(3516),
                Strings.qW4ph6tM0oa(19258),
                Strings.qW4ph6tM0oa(19264),
                Strings.qW4ph6tM0oa(19168),
                Strings.qW4ph6tM0oa(19630),
                Strings.qW4ph6tM0oa(19190),
                Strings.qW4ph6tM0oa(19276),
                Strings.qW4ph6tM0oa(19286),
                Strings.qW4ph6tM0oa(19300),
                Strings.qW4ph6tM0oa(19314)
            },
            {
                Strings.qW4ph6tM0oa(19338),
                Strings.qW4ph6tM0oa(19348),
                Strings.qW4ph6tM0oa(19354),
                Strings.qW4ph6tM0oa(19360),
                Strings.qW4ph6tM0oa(19366),
                Strings.qW4ph6tM0oa(19372),
                Strings.qW4ph6tM0oa(19378),
                Strings.qW4ph6tM0oa(19384),
                Strings.qW4ph6tM0oa(19390),
                Strings.qW4ph6tM0oa(19396),
                Strings.qW4ph6tM0oa(19402),
                Strings.qW4ph6tM0oa(19408),
                Strings.qW4ph6tM0oa(19414),
                Strings.qW4ph6tM0oa(19420),
                Strings.qW4ph6tM0oa(19158),
                Strings.qW4ph6tM0oa(19790),
                Strings.qW4ph6tM0oa(19178),
                Strings.qW4ph6tM0oa(19426),
                Strings.qW4ph6tM0oa(19440),
                Strings.qW4ph6tM0oa(19454),
                Strings.qW4ph6tM0oa(19468)
            },
            {
                Strings.qW4ph6tM0oa(19496),
                Strings.qW4ph6tM0oa(19508),
                Strings.qW4ph6tM0oa(19514),
                Strings.qW4ph6tM0oa(19520),
                Strings.qW4ph6tM0oa(19526),
                Strings.qW4ph6tM0oa(19532),
                Strings.qW4ph6tM0oa(19538),
                Strings.qW4ph6tM0oa(19544),
                Strings.qW4ph6tM0oa(19550),
                Strings.qW4ph6tM0oa(19556),
                Strings.qW4ph6tM0oa(19562),
                Strings.qW4ph6tM0oa(19568),
                "",
                Strings.qW4ph6tM0oa(19574),
                "",
                "",
                "",
                Strings.qW4ph6tM0oa(19588),
                Strings.qW4ph6tM0oa(19602),
                Strings.qW4ph6tM0oa(19616),
                ""
            },
            {
                Strings.qW4ph6tM0oa(19642),
                "",
                Strings.qW4ph6tM0oa(19660),
                Strings.qW4ph6tM0oa(19666),
                Strings.qW4ph6tM0oa(19672),
                Strings.qW4ph6tM0oa(19678),
                Strings.qW4ph6tM0oa(19684),
                Strings.qW4ph6tM0oa(19690),
                Strings.qW4ph6tM0oa(19696),
                Strings.qW4ph6tM0oa(19702),
                Strings.qW4ph6tM0oa(17728),
                Strings.qW4ph6tM0oa(19708),
                "",
                Strings.qW4ph6tM0oa(19714),
                "",
                Strings.qW4ph6tM0oa(19732),
                "",
                Strings.qW4ph6tM0oa(19738),
                Strings.qW4ph6tM0oa(19752),
                Strings.qW4ph6tM0oa(19766),
                Strings.qW4ph6tM0oa(19780)
            },
            {
                Strings.qW4ph6tM0oa(19800),
                Strings.qW4ph6tM0oa(19816),
                Strings.qW4ph6tM0oa(19830),
                "",
                "",
                "",
                Strings.qW4ph6tM0oa(19844),
                "",
                "",
                "",
                Strings.qW4ph6tM0oa(19858),
                Strings.qW4ph6tM0oa(19888),
                Strings.qW4ph6tM0oa(19942),
                Strings.qW4ph6tM0oa(19872),
                Strings.qW4ph6tM0oa(19896),
                Strings.qW4ph6tM0oa(19902),
                Strings.qW4ph6tM0oa(19908),
                Strings.qW4ph6tM0oa(19914),
                "",
                Strings.qW4ph6tM0oa(19928),
                ""
            },
        };
    }

    public class ME_Normal
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }

    /// <summary>
    /// Lighting steps kept as parallel arrays, with room for up to MAX_STEP entries.
    /// </summary>
    [Serializable]
    public class ME_Custom
    {
        public byte isMulti;
        public byte isRoll;
        public ushort step;
        public uint rollDelay;
        public uint[] delay;
        public byte[] col;
        public byte[] row;
        public byte[] status;
        public int downCnt;
        public int upCnt;
        public const int MAX_STEP = 800;

        /// <summary>
        /// Sizes the arrays to step but leaves the step field at zero, so the caller must set it.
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
        /// Arrays are copied only when step is above zero, so a zero-step clone has null arrays.
        /// downCnt and upCnt are not copied.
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
            // Sized [21, 6], column first, unlike FullKeyProg.key and ME_list.keyStr, which are
            // row first; index each with its own order.
            this.key = new ME_Key[21, 6];
            for (int i = 0; i < 21; ++i)
            {
                for (int j = 0; j < 6; ++j)
                    this.key[i, j] = new ME_Key();
            }
        }
    }
}
