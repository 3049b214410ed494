using System;
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// Reassembles the multi-packet replies of the init state machine (INIT_INDEX) into one buffer,
    /// 12 payload bytes a packet laid end to end, and reads the model's tables from it.
    /// </summary>
    public static class InitReply
    {
        public const int PACK_DATA_LEN = 12;

        /// <summary>
        /// Copies the payload of one reply (data[0] is the report id) to buf at (cur - 1) * 12; the
        /// last packet copies INIT_LAST_PACK_SIZE bytes. True once the last packet is in. A packet
        /// that would not fit is dropped.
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

        /// <summary>
        /// LAYER_KEY_INIT reply: four layer_key_t of four bytes (is_actived, row, col, spare).
        /// </summary>
        public static layer_key_t[] ToLayerKeys(byte[] buf)
        {
            layer_key_t[] keys = new layer_key_t[4];
            for (int i = 0; i < 4; i++)
            {
                keys[i] = Read<layer_key_t>(buf, i * 4);
            }
            return keys;
        }

        /// <summary>
        /// MT_INIT reply: the 20 top LEDs, eight bytes each (actived, mode, normally r g b, breath
        /// r g b), into led[col, 0].
        /// </summary>
        public static MixTop ToMixTop(byte[] buf)
        {
            MixTop mt = new MixTop { led = new MT_Led[20, 1] };
            for (int c = 0; c < 20; c++)
            {
                int at = c * 8;
                mt.led[c, 0].actived = buf[at];
                mt.led[c, 0].mode = buf[at + 1];
                mt.led[c, 0].normally = new MT_Light { r = buf[at + 2], g = buf[at + 3], b = buf[at + 4] };
                mt.led[c, 0].breath = new MT_Light { r = buf[at + 5], g = buf[at + 6], b = buf[at + 7] };
            }
            return mt;
        }
    }
}
