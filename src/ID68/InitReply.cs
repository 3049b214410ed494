using System;
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.ID68
{
    /// <summary>
    /// Reassembles the multi-packet replies of the init state machine (INIT_INDEX) and turns them
    /// into the model's tables. A reply's payload is laid end to end, 12 bytes a packet, so struct
    /// byte n sits at buffer offset n: the keys at FKP_OFFSET, the combo keys at CBKP_OFFSET.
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

        static ModKey ToModKey(ModeKeyStruct m)
        {
            return new ModKey { type = m.type, keyRow = m.keyRow, keyCol = m.keyCol, mouseButton = m.mouseButton, mouseX = m.mouseX, mouseY = m.mouseY, mouseWheel = m.mouseWheel, mode = m.mode, interval = m.interval };
        }

        static ProgKey ToProgKey(ProgKeyStruct p)
        {
            return new ProgKey { step = p.step, isRoll = p.isRoll, isComboMode = p.isComboMode, rollDelay = p.rollDelay };
        }

        /// <summary>
        /// KEY_Mx_INIT reply (FullKeyProgStruct): crc, allStep, then KeyStruct[5, 15] row by row.
        /// </summary>
        public static FullKeyProg ToFullKeyProg(byte[] buf)
        {
            FullKeyProg fkp = new FullKeyProg();
            fkp.allStep = BitConverter.ToUInt32(buf, 4);
            int size = Marshal.SizeOf(typeof(KeyStruct));
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    KeyStruct ks = Read<KeyStruct>(buf, (int)FKP_OFFSET.INIT_STRUCT_OFFSET + (i * 15 + j) * size);
                    Key key = fkp.key[i, j];
                    key.mode = ks.mode;
                    key.locked = ks.locked;
                    key.media = new MediaKey(ks.media.index, ks.media.data);
                    key.mod = ToModKey(ks.mod);
                    key.prog = ToProgKey(ks.prog);
                }
            }
            return fkp;
        }

        /// <summary>
        /// CBK_M1_INIT reply (CBKProgStruct): crc, allStep, a spare byte, key_cnt, then CBKStruct[32].
        /// </summary>
        public static ComboKeyProg ToComboKeyProg(byte[] buf)
        {
            ComboKeyProg cbk = new ComboKeyProg();
            cbk.allStep = BitConverter.ToUInt16(buf, 4);
            cbk.key_cnt = buf[7];
            int size = Marshal.SizeOf(typeof(CBKStruct));
            for (int i = 0; i < cbk.key.Length; i++)
            {
                CBKStruct ks = Read<CBKStruct>(buf, (int)CBKP_OFFSET.INIT_STRUCT_OFFSET + i * size);
                ComboKey key = cbk.key[i];
                key.index = i;
                key.is_actived = ks.is_actived;
                key.mode = (KEY_MODE)ks.mode;
                key.media = new MediaKey(ks.media.index, ks.media.data);
                key.trig_key = new uint[] { ks.trig_key_row0, ks.trig_key_row1, ks.trig_key_row2, ks.trig_key_row3, ks.trig_key_row4 };
                key.mod = ToModKey(ks.mod);
                key.prog = ToProgKey(ks.prog);
            }
            return cbk;
        }

        /// <summary>
        /// MT_INIT: MT_Led[15, 5], column by column (the marshaller does not fill a two-dimensional array).
        /// </summary>
        public static MixTop ToMixTop(byte[] buf)
        {
            MixTop mt = new MixTop { led = new MT_Led[15, 5] };
            int size = Marshal.SizeOf(typeof(MT_Led));
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    mt.led[i, j] = Read<MT_Led>(buf, (i * 5 + j) * size);
                }
            }
            return mt;
        }

        /// <summary>
        /// A SEQ_INIT reply: for each macro in order, its steps as ProgModeViewModel writes them,
        /// 8 bytes a step: interval (4), type, column (or mouse button), row, state. Returns the
        /// bytes read.
        /// </summary>
        public static int ToSteps(ProgKey p, byte[] seq, int at)
        {
            ProgKey full = new ProgKey(p.step) { step = p.step, isRoll = p.isRoll, isComboMode = p.isComboMode, rollDelay = p.rollDelay };
            for (int m = 0; m < p.step && at + 8 <= seq.Length; m++, at += 8)
            {
                full.interval[m] = BitConverter.ToUInt32(seq, at);
                full.type[m] = seq[at + 4];
                if (full.type[m] == 1)
                {
                    full.mouseButton[m] = seq[at + 5];
                }
                else
                {
                    full.keyCol[m] = seq[at + 5];
                    full.keyRow[m] = seq[at + 6];
                }
                full.status[m] = seq[at + 7];
            }
            p.interval = full.interval; p.type = full.type; p.keyCol = full.keyCol; p.keyRow = full.keyRow; p.mouseButton = full.mouseButton; p.status = full.status;
            return p.step * 8;
        }

        /// <summary>KEY_Mx_SEQ_INIT reply: the steps of every macro key (mode PROG), row by row.</summary>
        public static void ToKeySeq(FullKeyProg fkp, byte[] seq)
        {
            int at = 0;
            foreach (Key key in fkp.key)
            {
                if (key.mode == (byte)KEY_MODE.PROG && key.prog != null)
                {
                    at += ToSteps(key.prog, seq, at);
                }
            }
        }

        /// <summary>CBK_M1_SEQ_INIT reply: the steps of every macro combo key, in index order.</summary>
        public static void ToCbkSeq(ComboKeyProg cbk, byte[] seq)
        {
            int at = 0;
            foreach (ComboKey key in cbk.key)
            {
                if (key.mode == KEY_MODE.PROG && key.prog != null)
                {
                    at += ToSteps(key.prog, seq, at);
                }
            }
        }

        /// <summary>LAYER_KEY_INIT reply: four layer_key_t.</summary>
        public static layer_key_t[] ToLayerKeys(byte[] buf)
        {
            layer_key_t[] keys = new layer_key_t[4];
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i] = Read<layer_key_t>(buf, i * Marshal.SizeOf(typeof(layer_key_t)));
            }
            return keys;
        }
    }
}
