using System;
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.M75F
{
    /// <summary>
    /// Reassembles the multi-packet replies of the init state machine (INIT_INDEX) and turns them
    /// into the model's tables. A reply's payload is laid end to end, 12 bytes a packet, so struct
    /// byte n sits at buffer offset n: FullKeyProgStruct keys at FKP_OFFSET, CBKProgStruct keys at
    /// CBKP_OFFSET, MixEnter keys at ME_OFFSET.
    /// </summary>
    public static class InitReply
    {
        public const int PACK_DATA_LEN = 12;

        /// <summary>
        /// Copies the payload of one reply (data[0] is the report id) into buf at (cur - 1) * 12;
        /// the last packet copies INIT_LAST_PACK_SIZE bytes. Returns true once the last packet is
        /// in. A packet that would not fit is dropped.
        /// </summary>
        public static bool Collect(byte[] buf, byte[] data)
        {
            int all = data[1 + (int)INIT_INDEX.INIT_ALL_PACK_CNT] | (data[2 + (int)INIT_INDEX.INIT_ALL_PACK_CNT] << 8);
            int cur = data[1 + (int)INIT_INDEX.INIT_CUR_PACK_CNT] | (data[2 + (int)INIT_INDEX.INIT_CUR_PACK_CNT] << 8);
            int len = (cur != all) ? PACK_DATA_LEN : data[1 + (int)INIT_INDEX.INIT_LAST_PACK_SIZE];
            int addr = (cur - 1) * PACK_DATA_LEN;
            int src = 1 + (int)INIT_INDEX.INIT_DATA;
            if (cur < 1 || len > PACK_DATA_LEN || src + len > data.Length || addr + len > buf.Length)
            {
                return false;
            }
            Buffer.BlockCopy(data, src, buf, addr, len);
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

        /// <summary>
        /// KEY_Mx_INIT reply: crc, allStep, then KeyStruct[6, 15] row by row.
        /// </summary>
        public static FullKeyProg ToFullKeyProg(byte[] buf)
        {
            FullKeyProg fkp = new FullKeyProg();
            fkp.allStep = BitConverter.ToUInt32(buf, 4);
            int size = Size<KeyStruct>();
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    KeyStruct ks = Read<KeyStruct>(buf, (int)FKP_OFFSET.INIT_STRUCT_OFFSET + (i * 15 + j) * size);
                    Key key = fkp.key[i, j];
                    key.mode = ks.mode;
                    key.locked = ks.locked;
                    key.mod = Mod(ks.mod);
                    key.prog = Prog(ks.prog);
                    key.media = new MediaKey { index = ks.media.index, data = ks.media.data };
                }
            }
            return fkp;
        }

        static ModKey Mod(ModeKeyStruct m)
        {
            return new ModKey
            {
                type = m.type, keyRow = m.keyRow, keyCol = m.keyCol, mouseButton = m.mouseButton,
                mouseX = m.mouseX, mouseY = m.mouseY, mouseWheel = m.mouseWheel, mode = m.mode, interval = m.interval
            };
        }

        static ProgKey Prog(ProgKeyStruct p)
        {
            return new ProgKey(0) { step = p.step, isRoll = p.isRoll, isComboMode = p.isComboMode, rollDelay = p.rollDelay };
        }

        /// <summary>
        /// The steps of one macro from a *_SEQ_INIT reply at seq[at]: intervals (two bytes each),
        /// then types, columns, rows, mouse buttons and states, one byte each.
        /// </summary>
        static ProgKey Steps(ProgKey p, byte[] seq, ref int at)
        {
            int n = p.step;
            ProgKey full = new ProgKey((UInt16)n) { step = p.step, isRoll = p.isRoll, isComboMode = p.isComboMode, rollDelay = p.rollDelay };
            for (int m = 0; m < n; m++, at += 2) full.interval[m] = (UInt32)(seq[at] | (seq[at + 1] << 8));
            for (int m = 0; m < n; m++) full.type[m] = seq[at++];
            for (int m = 0; m < n; m++) full.keyCol[m] = seq[at++];
            for (int m = 0; m < n; m++) full.keyRow[m] = seq[at++];
            for (int m = 0; m < n; m++) full.mouseButton[m] = seq[at++];
            for (int m = 0; m < n; m++) full.status[m] = seq[at++];
            return full;
        }

        /// <summary>
        /// KEY_Mx_SEQ_INIT reply: the steps of each Prog key (mode 1) in row order.
        /// </summary>
        public static void ToKeySeq(FullKeyProg fkp, byte[] seq)
        {
            int at = 0;
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    if (fkp.key[i, j].mode == 0x01 && fkp.key[i, j].prog != null)
                    {
                        fkp.key[i, j].prog = Steps(fkp.key[i, j].prog, seq, ref at);
                    }
                }
            }
        }

        /// <summary>
        /// CBK_M1_INIT reply: crc, allStep, a spare byte, key_cnt, then CBKStructR6[32].
        /// </summary>
        public static ComboKeyProg ToComboKeyProg(byte[] buf)
        {
            ComboKeyProg cbk = new ComboKeyProg();
            cbk.allStep = BitConverter.ToUInt16(buf, 4);
            cbk.key_cnt = buf[7];
            for (int i = 0; i < cbk.key.Length; i++)
            {
                CBKStructR6 cs = Read<CBKStructR6>(buf, (int)CBKP_OFFSET.INIT_STRUCT_OFFSET + i * Size<CBKStructR6>());
                ComboKey k = cbk.key[i];
                k.is_actived = cs.is_actived;
                k.mode = (KEY_MODE)cs.mode;
                k.trig_key = new uint[] { cs.trig_key_row0, cs.trig_key_row1, cs.trig_key_row2, cs.trig_key_row3, cs.trig_key_row4, cs.trig_key_row5 };
                k.mod = Mod(cs.mod);
                k.prog = Prog(cs.prog);
                k.media = new MediaKey { index = cs.media.index, data = cs.media.data };
            }
            return cbk;
        }

        /// <summary>
        /// CBK_M1_SEQ_INIT reply: the steps of each Prog combo key in list order.
        /// </summary>
        public static void ToComboSeq(ComboKeyProg cbk, byte[] seq)
        {
            int at = 0;
            foreach (ComboKey k in cbk.key)
            {
                if (k.mode == KEY_MODE.PROG)
                {
                    k.prog = Steps(k.prog, seq, ref at);
                }
            }
        }

        /// <summary>
        /// ME_INIT reply: crc, allStep (two bytes), entire mode, custom flag and colour, one spare
        /// byte, then ME_KeyStruct[15, 6] column by column.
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
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    ME_KeyStruct ks = Read<ME_KeyStruct>(buf, (int)ME_OFFSET.INIT_STRUCT_OFFSET + (i * 6 + j) * size);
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
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    ME_Custom c = me.key[i, j].custom;
                    if (me.key[i, j].mode != (byte)ME_MODE_CMD.CUSTOM || c == null)
                    {
                        continue;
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
        /// MT_INIT reply: MT_Led[15, 6] column by column.
        /// </summary>
        public static MixTop ToMixTop(byte[] buf)
        {
            MixTop mt = new MixTop { led = new MT_Led[15, 6] };
            int size = Size<MT_Led>();
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    mt.led[i, j] = Read<MT_Led>(buf, (i * 6 + j) * size);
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

        /// <summary>
        /// INDICATOR_INIT reply: three indicator_led_t (NUM, CAPS, SCROLL).
        /// </summary>
        public static indicator_t ToIndicator(byte[] buf)
        {
            indicator_t ind = new indicator_t { led = new indicator_led_t[3] };
            for (int i = 0; i < ind.led.Length; i++)
            {
                ind.led[i] = Read<indicator_led_t>(buf, i * Size<indicator_led_t>());
            }
            return ind;
        }
    }
}
