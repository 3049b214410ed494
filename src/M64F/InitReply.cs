using System;
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// Reassembles the multi-packet replies of the init state machine (INIT_INDEX) and turns them
    /// into the model's tables. A reply's payload is laid end to end, 12 bytes a packet, so struct
    /// byte n sits at buffer offset n: FullKeyProgStruct keys at FKP_OFFSET, CBKProgStruct keys at
    /// CBKP_OFFSET, MixEnterStruct keys at ME_OFFSET.
    /// </summary>
    public static class InitReply
    {
        public const int PACK_DATA_LEN = 12;
        public const int ROW_CNT = 5, COL_CNT = 14;

        /// <summary>
        /// Copies the payload of one reply (without its report id) into buf at (cur - 1) * 12; the
        /// last packet copies INIT_LAST_PACK_SIZE bytes. Returns true once the last packet is in. A
        /// packet that would not fit is dropped.
        /// </summary>
        public static bool Collect(byte[] buf, byte[] fData)
        {
            int all = BitConverter.ToUInt16(fData, (int)INIT_INDEX.INIT_ALL_PACK_CNT);
            int cur = BitConverter.ToUInt16(fData, (int)INIT_INDEX.INIT_CUR_PACK_CNT);
            int len = (cur != all) ? PACK_DATA_LEN : fData[(int)INIT_INDEX.INIT_LAST_PACK_SIZE];
            int addr = (cur - 1) * PACK_DATA_LEN;
            int src = (int)INIT_INDEX.INIT_DATA;
            if (cur < 1 || len > PACK_DATA_LEN || src + len > fData.Length || addr + len > buf.Length)
            {
                return false;
            }
            Buffer.BlockCopy(fData, src, buf, addr, len);
            return cur == all;
        }

        public static T Read<T>(byte[] buf, int offset) where T : struct
        {
            GCHandle h = GCHandle.Alloc(buf, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(h.AddrOfPinnedObject() + offset, typeof(T));
            }
            finally
            {
                h.Free();
            }
        }

        public static int Size<T>() where T : struct
        {
            return Marshal.SizeOf(typeof(T));
        }

        private static void Fill(Key key, byte mode, byte locked, MediaKeyStruct media, ModeKeyStruct mod, ProgKeyStruct prog)
        {
            key.mode = mode;
            key.locked = locked;
            key.mod = new ModKey
            {
                type = mod.type, keyRow = mod.keyRow, keyCol = mod.keyCol, mouseButton = mod.mouseButton,
                mouseX = mod.mouseX, mouseY = mod.mouseY, mouseWheel = mod.mouseWheel, mode = mod.mode, interval = mod.interval
            };
            key.prog = new ProgKey { step = prog.step, isRoll = prog.isRoll, isComboMode = prog.isComboMode, rollDelay = prog.rollDelay };
            key.media = new MediaKey(media.index, media.data);
        }

        /// <summary>
        /// KEY_Mx_INIT reply: crc, allStep, then KeyStruct[5, 14] row by row.
        /// </summary>
        public static FullKeyProg ToFullKeyProg(byte[] buf)
        {
            FullKeyProg fkp = new FullKeyProg();
            fkp.allStep = BitConverter.ToUInt32(buf, 4);
            int size = Size<KeyStruct>();
            for (int i = 0; i < ROW_CNT; i++)
            {
                for (int j = 0; j < COL_CNT; j++)
                {
                    KeyStruct ks = Read<KeyStruct>(buf, (int)FKP_OFFSET.INIT_STRUCT_OFFSET + (i * COL_CNT + j) * size);
                    Fill(fkp.key[i, j], ks.mode, ks.locked, ks.media, ks.mod, ks.prog);
                }
            }
            return fkp;
        }

        /// <summary>
        /// KEY_Mx_SEQ_INIT reply, all packets laid end to end: for each macro key (KEY_MODE.PROG)
        /// in row order, its steps' intervals (two bytes each), then types, columns, rows, mouse
        /// buttons and states, one byte each.
        /// </summary>
        public static void ToKeySeq(FullKeyProg fkp, byte[] seq)
        {
            int at = 0;
            for (int i = 0; i < ROW_CNT; i++)
            {
                for (int j = 0; j < COL_CNT; j++)
                {
                    ProgKey p = fkp.key[i, j].prog;
                    if (fkp.key[i, j].mode != (byte)KEY_MODE.PROG || p == null)
                    {
                        continue;
                    }
                    int n = p.step;
                    if (at + n * 7 > seq.Length)
                    {
                        return;
                    }
                    ProgKey full = new ProgKey(p.step) { step = p.step, isRoll = p.isRoll, isComboMode = p.isComboMode, rollDelay = p.rollDelay };
                    for (int m = 0; m < n; m++, at += 2) full.interval[m] = (UInt32)(seq[at] | (seq[at + 1] << 8));
                    for (int m = 0; m < n; m++) full.type[m] = seq[at++];
                    for (int m = 0; m < n; m++) full.keyCol[m] = seq[at++];
                    for (int m = 0; m < n; m++) full.keyRow[m] = seq[at++];
                    for (int m = 0; m < n; m++) full.mouseButton[m] = seq[at++];
                    for (int m = 0; m < n; m++) full.status[m] = seq[at++];
                    fkp.key[i, j].prog = full;
                }
            }
        }

        /// <summary>
        /// CBK_M1_INIT reply: crc, allStep, a spare byte, key_cnt, then CBKStruct[16].
        /// </summary>
        public static ComboKeyProg ToComboKeyProg(byte[] buf)
        {
            ComboKeyProg cbk = new ComboKeyProg();
            cbk.allStep = BitConverter.ToUInt16(buf, 4);
            cbk.key_cnt = buf[7];
            int size = Size<CBKStruct>();
            for (int i = 0; i < 16; i++)
            {
                CBKStruct cs = Read<CBKStruct>(buf, (int)CBKP_OFFSET.INIT_STRUCT_OFFSET + i * size);
                ComboKey ck = cbk.key[i];
                ck.index = i;
                ck.is_actived = cs.is_actived;
                ck.mode = (KEY_MODE)cs.mode;
                ck.trig_key = new uint[] { cs.trig_key_row0, cs.trig_key_row1, cs.trig_key_row2, cs.trig_key_row3, cs.trig_key_row4 };
                Key k = new Key();
                Fill(k, cs.mode, 0, cs.media, cs.mod, cs.prog);
                ck.mod = k.mod;
                ck.prog = k.prog;
                ck.media = k.media;
            }
            return cbk;
        }

        /// <summary>
        /// ME_INIT reply: crc, allStep (two bytes), entire mode, custom flag and colour, one spare
        /// byte, then ME_KeyStruct[14, 5] column by column.
        /// </summary>
        public static MixEnter ToMixEnter(byte[] buf)
        {
            MixEnter me = new MixEnter();
            me.allStep = BitConverter.ToUInt16(buf, 4);
            me.entireMode = buf[6];
            me.entireCustomRGB = buf[7];
            me.entireR = buf[8];
            me.entireG = buf[9];
            me.entireB = buf[10];
            int size = Size<ME_KeyStruct>();
            for (int i = 0; i < COL_CNT; i++)
            {
                for (int j = 0; j < ROW_CNT; j++)
                {
                    ME_KeyStruct ks = Read<ME_KeyStruct>(buf, (int)ME_OFFSET.INIT_STRUCT_OFFSET + (i * ROW_CNT + j) * size);
                    ME_Key key = me.key[i, j];
                    key.locked = ks.locked;
                    key.mode = ks.mode;
                    key.isCustomRGB = ks.isCustomRGB;
                    key.r = ks.r;
                    key.g = ks.g;
                    key.b = ks.b;
                    key.custom = new ME_Custom { isMulti = ks.custom.isMulti, isRoll = ks.custom.isRoll, step = ks.custom.step, rollDelay = ks.custom.rollDelay };
                }
            }
            return me;
        }

        /// <summary>
        /// ME_SEQ_INIT reply: for each custom cell (ME_MODE_CMD.CUSTOM) its steps' delays (four bytes
        /// each), then columns, rows and states.
        /// </summary>
        public static void ToMeSeq(MixEnter me, byte[] seq)
        {
            int at = 0;
            for (int i = 0; i < COL_CNT; i++)
            {
                for (int j = 0; j < ROW_CNT; j++)
                {
                    ME_Custom c = me.key[i, j].custom;
                    if (me.key[i, j].mode != (byte)ME_MODE_CMD.CUSTOM || c == null)
                    {
                        continue;
                    }
                    if (at + c.step * 7 > seq.Length)
                    {
                        return;
                    }
                    ME_Custom full = new ME_Custom(c.step) { isMulti = c.isMulti, isRoll = c.isRoll, step = c.step, rollDelay = c.rollDelay };
                    for (int m = 0; m < c.step; m++, at += 4) full.delay[m] = BitConverter.ToUInt32(seq, at);
                    for (int m = 0; m < c.step; m++) full.col[m] = seq[at++];
                    for (int m = 0; m < c.step; m++) full.row[m] = seq[at++];
                    for (int m = 0; m < c.step; m++) full.status[m] = seq[at++];
                    me.key[i, j].custom = full;
                }
            }
        }

        /// <summary>
        /// MT_INIT reply: MT_Led[14, 5] column by column.
        /// </summary>
        public static MixTop ToMixTop(byte[] buf)
        {
            MixTop mt = new MixTop { led = new MT_Led[COL_CNT, ROW_CNT] };
            int size = Size<MT_Led>();
            for (int i = 0; i < COL_CNT; i++)
            {
                for (int j = 0; j < ROW_CNT; j++)
                {
                    mt.led[i, j] = Read<MT_Led>(buf, (i * ROW_CNT + j) * size);
                }
            }
            return mt;
        }

        /// <summary>
        /// LAYER_KEY_INIT reply: four layer_key_t.
        /// </summary>
        public static layer_key_t[] ToLayerKeys(byte[] buf)
        {
            layer_key_t[] keys = new layer_key_t[4];
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i] = Read<layer_key_t>(buf, i * Size<layer_key_t>());
            }
            return keys;
        }
    }
}
