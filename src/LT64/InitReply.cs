using System;
using System.Runtime.InteropServices;
using RenraDex.Keyboard.Class;

namespace RenraDex.Keyboard.LT64
{
    /// <summary>
    /// Reassembles the multi-packet replies of LT64's init state machine (INIT_INDEX: 16-bit packet
    /// count at 3, 16-bit packet number at 5 counting from 1, last-packet size at 7, payload from 8)
    /// and turns them into the model's tables. Payloads are laid end to end, PACK_DATA_LEN bytes a
    /// packet, so struct byte n sits at buffer offset n.
    /// </summary>
    public static class InitReply
    {
        public const int PACK_DATA_LEN = 12;

        /// <summary>
        /// Copies the payload of one reply (fData: the report without its id byte) into buf.
        /// Returns true once the last packet is in; a packet that would not fit is dropped.
        /// </summary>
        public static bool Collect(byte[] buf, byte[] fData)
        {
            int all = fData[(int)INIT_INDEX.INIT_ALL_PACK_CNT] | (fData[(int)INIT_INDEX.INIT_ALL_PACK_CNT + 1] << 8);
            int cur = fData[(int)INIT_INDEX.INIT_CUR_PACK_CNT] | (fData[(int)INIT_INDEX.INIT_CUR_PACK_CNT + 1] << 8);
            int len = (cur != all) ? PACK_DATA_LEN : fData[(int)INIT_INDEX.INIT_LAST_PACK_SIZE];
            int addr = (cur - 1) * PACK_DATA_LEN;
            if (cur < 1 || len > PACK_DATA_LEN || (int)INIT_INDEX.INIT_DATA + len > fData.Length || addr + len > buf.Length)
            {
                return false;
            }
            Buffer.BlockCopy(fData, (int)INIT_INDEX.INIT_DATA, buf, addr, len);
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

        public static layer_key_t[] ToLayerKeys(byte[] buf)
        {
            layer_key_t[] keys = new layer_key_t[4];
            for (int i = 0; i < 4; i++)
            {
                keys[i] = Read<layer_key_t>(buf, i * Marshal.SizeOf(typeof(layer_key_t)));
            }
            return keys;
        }

        /// <summary>
        /// KEY_Mx_INIT: crc, allStep, then KeyStruct[5, 14] row by row from FKP_OFFSET. The macro
        /// steps come after, in the KEY_Mx_SEQ replies.
        /// </summary>
        public static FullKeyProg ToFullKeyProg(byte[] buf)
        {
            FullKeyProg fkp = new FullKeyProg();
            fkp.allStep = BitConverter.ToUInt32(buf, 4);
            int size = Marshal.SizeOf(typeof(KeyStruct));
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 14; j++)
                {
                    KeyStruct ks = Read<KeyStruct>(buf, (int)FKP_OFFSET.INIT_STRUCT_OFFSET + (i * 14 + j) * size);
                    Key key = fkp.key[i, j];
                    key.mode = ks.mode;
                    key.locked = ks.locked;
                    key.mod = ToModKey(ks.mod);
                    key.prog = new ProgKey { step = ks.prog.step, isRoll = ks.prog.isRoll, isComboMode = ks.prog.isComboMode, rollDelay = ks.prog.rollDelay };
                    key.media = new MediaKey(ks.media.index, ks.media.data);
                }
            }
            return fkp;
        }

        /// <summary>
        /// CBK_M1_INIT: CBKProgStruct111 header, then key_cnt CBKStruct from CBKP_OFFSET.
        /// </summary>
        public static ComboKeyProg ToComboKeyProg(byte[] buf)
        {
            ComboKeyProg cbk = new ComboKeyProg();
            CBKProgStruct111 head = Read<CBKProgStruct111>(buf, 0);
            cbk.allStep = head.allStep;
            cbk.key_cnt = head.key_cnt;
            int size = Marshal.SizeOf(typeof(CBKStruct));
            for (int i = 0; i < head.key_cnt && i < cbk.key.Length; i++)
            {
                CBKStruct cs = Read<CBKStruct>(buf, (int)CBKP_OFFSET.INIT_STRUCT_OFFSET + i * size);
                ComboKey ck = cbk.key[i];
                ck.index = i;
                ck.is_actived = cs.is_actived;
                ck.mode = (KEY_MODE)cs.mode;
                ck.trig_key = new uint[] { cs.trig_key_row0, cs.trig_key_row1, cs.trig_key_row2, cs.trig_key_row3, cs.trig_key_row4 };
                ck.mod = ToModKey(cs.mod);
                ck.prog = new ProgKey { step = cs.prog.step, isRoll = cs.prog.isRoll, isComboMode = cs.prog.isComboMode, rollDelay = cs.prog.rollDelay };
                ck.media = new MediaKey(cs.media.index, cs.media.data);
            }
            return cbk;
        }

        /// <summary>
        /// MT_INIT: MT_Led[14, 5], column by column.
        /// </summary>
        public static MixTop ToMixTop(byte[] buf)
        {
            MixTop mt = new MixTop { led = new MT_Led[14, 5] };
            int size = Marshal.SizeOf(typeof(MT_Led));
            for (int i = 0; i < 14; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    mt.led[i, j] = Read<MT_Led>(buf, (i * 5 + j) * size);
                }
            }
            return mt;
        }

        /// <summary>
        /// One KEY_Mx_SEQ reply (SEQ_INDEX) is one macro step of the key at KEY_ROW/KEY_COL; steps
        /// arrive in order, so the next free slot of that key's arrays takes it. Step type 1 is a mouse
        /// click, 0 a key (as ProgModeViewModel writes them).
        /// </summary>
        public static void ToKeySeq(FullKeyProg fkp, byte[] fData)
        {
            int row = fData[(int)SEQ_INDEX.KEY_ROW];
            int col = fData[(int)SEQ_INDEX.KEY_COL];
            if (row >= fkp.key.GetLength(0) || col >= fkp.key.GetLength(1))
            {
                return;
            }
            ProgKey p = fkp.key[row, col].prog;
            if (p == null)
            {
                return;
            }
            if (p.interval == null)
            {
                ProgKey n = new ProgKey(p.step) { step = p.step, isRoll = p.isRoll, isComboMode = p.isComboMode, rollDelay = p.rollDelay };
                fkp.key[row, col].prog = p = n;
                p.upCnt = 0;
            }
            int at = p.upCnt;
            p.interval[at] = BitConverter.ToUInt32(fData, (int)SEQ_INDEX.STEP_INTERVAL);
            p.type[at] = fData[(int)SEQ_INDEX.STEP_TYPE];
            if (p.type[at] == 1)
            {
                p.mouseButton[at] = fData[(int)SEQ_INDEX.STEP_MOUSE];
            }
            else
            {
                p.keyCol[at] = fData[(int)SEQ_INDEX.STEP_COL];
                p.keyRow[at] = fData[(int)SEQ_INDEX.STEP_ROW];
            }
            p.status[at] = fData[(int)SEQ_INDEX.STEP_STATUS];
            p.upCnt = (at + 1 < p.step) ? at + 1 : 0;
        }

        private static ModKey ToModKey(ModeKeyStruct m)
        {
            return new ModKey
            {
                type = m.type, keyRow = m.keyRow, keyCol = m.keyCol, mouseButton = m.mouseButton,
                mouseX = m.mouseX, mouseY = m.mouseY, mouseWheel = m.mouseWheel, mode = m.mode, interval = m.interval
            };
        }
    }
}
