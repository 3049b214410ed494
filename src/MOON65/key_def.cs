/*
 * Serializable records for a key configuration. A key holds a mode byte plus optional mod_key,
 * prog_key and media_key parts, and full_key_prog arranges keys in a row-by-column grid. The clone
 * methods copy field by field into fresh objects.
 */
using System;

namespace RenraDex.Keyboard.MOON65
{
    [Serializable]
    public class mod_key
    {
        public byte type;//0:Keyboard    1:Mouse  //3:disable
        public byte key_col;
        public byte key_row;
        //Mouse
        public byte ms_button;//bit0: LeftBtn    1: RightBtn  2:MidBtn
        public ushort ms_x;
        public ushort ms_y;
        public byte ms_wheel;//0x1:up   0x2down
        public byte mode;//0:press  1:long    2:toggle   3:repeat    4:release
        public ushort interval;
        public mod_key()
        {
        }

        /// <summary>
        /// Every field is a value type, so the copy shares nothing with the source.
        /// </summary>
        public mod_key clone()
        {
            mod_key b = new mod_key();
            b.type = type;
            b.key_col = key_col;
            b.key_row = key_row;
            b.ms_button = ms_button;
            b.ms_x = ms_x;
            b.ms_y = ms_y;
            b.ms_wheel = ms_wheel;
            b.mode = mode;
            b.interval = interval;

            return b;
        }
    }

    [Serializable]
    public class prog_key
    {
        public const int MAX_PROG_STEP = 600;
        public ushort step;
        public byte is_roll;
        public byte is_combo;
        public ushort roll_delay;
        /// <summary>
        /// interval, type, key_col, key_row, ms_button and status are parallel arrays with one
        /// entry per step, all sized by the step constructor.
        /// </summary>
        public uint[] interval;
        public byte[] type;
        public byte[] key_col;
        public byte[] key_row;
        public byte[] ms_button;
        public byte[] status;

        public int up_cnt;
        public int down_cnt;

        public prog_key()
        {
        }

        /// <summary>
        /// Copies the scalar fields, and copies the six arrays only when step is above zero; with
        /// step 0 the clone's arrays stay null. When step is positive, all six arrays must be
        /// non-null or this throws. up_cnt and down_cnt are not copied and start at 0 in the clone.
        /// </summary>
        public prog_key clone()
        {
            prog_key b = new prog_key();
            b.step = step;
            b.is_roll = is_roll;
            b.is_combo = is_combo;
            b.roll_delay = roll_delay;
            if (step > 0)
            {
                b.interval = (uint[])interval.Clone();
                b.type = (byte[])type.Clone();
                b.key_col = (byte[])key_col.Clone();
                b.key_row = (byte[])key_row.Clone();
                b.ms_button = (byte[])ms_button.Clone();
                b.status = (byte[])status.Clone();
            }

            return b;
        }

        /// <summary>
        /// Allocates the six parallel arrays with length step, with every slot zero.
        /// </summary>
        public prog_key(ushort step)
        {
            this.interval = new uint[step];
            this.type = new byte[step];
            this.key_col = new byte[step];
            this.key_row = new byte[step];
            this.ms_button = new byte[step];
            this.status = new byte[step];
        }

    }

    [Serializable]
    public class media_key
    {
        public byte index;
        public byte data;
        public media_key() {
            index = 1;
            data = 0;
        }
        public media_key(byte index,byte data)
        {
            this.index = index;
            this.data = data;
        }

        /// <summary>
        /// Copies both bytes into a new media_key, so edits to the clone leave the source
        /// unchanged.
        /// </summary>
        public media_key clone()
        {
            media_key a = new media_key();
            a.index = index;
            a.data = data;

            return a;
        }
    }

    [Serializable]
    public class key
    {
        public byte mode;//0:Mod Key    1:Programmed Key   2:Close  3:Media
        public byte locked;
        /// <summary>
        /// These references start null, and no constructor here fills them.
        /// </summary>
        public mod_key mod;
        public prog_key prog;
        public media_key media;

    }

    [Serializable]
    public class full_key_prog
    {
        public uint uid;
        public uint all_step;
        public key[,] key;
        /// <summary>
        /// Fills every cell of a 5 × 15 grid with a fresh key, so no cell is null; uid and all_step
        /// start at 0.
        /// </summary>
        public full_key_prog()
        {
            this.key = new key[5, 15];
            for (int i = 0; i < 5; i++)
            {
                for(int j = 0 ; j < 15; j ++)
                {
                    this.key[i, j] = new key();
                }
            }
        }

        /// <summary>
        /// Same as above, with the grid sized by the arguments; a zero count yields an empty grid.
        /// </summary>
        public full_key_prog(byte row_cnt,byte col_cnt)
        {
            this.key = new key[row_cnt, col_cnt];
            for (int i = 0; i < row_cnt; i++)
            {
                for (int j = 0; j < col_cnt; j++)
                {
                    this.key[i, j] = new key();
                }
            }
        }
    }
}
