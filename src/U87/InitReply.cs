using System;
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// Reassembles the multi-packet replies of the init state machine (INIT_INDEX) into one buffer,
    /// 12 payload bytes a packet laid end to end, and reads U87's tables from it.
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
        /// LAYER_KEY_INIT reply: four layer_key_t of four bytes (is_actived, row, col, is_up_trig).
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
        /// MT_INIT reply: 17 x 6 LEDs of ten bytes (actived, mode, normally a r g b, breath a r g b),
        /// in the order of led[17, 6] (the marshaller does not fill a two-dimensional array).
        /// </summary>
        public static MixTop ToMixTop(byte[] buf)
        {
            MixTop mt = new MixTop { led = new MT_Led[17, 6] };
            for (int j = 0; j < 17; j++)
            {
                for (int i = 0; i < 6; i++)
                {
                    int at = (j * 6 + i) * 10;
                    mt.led[j, i].actived = buf[at];
                    mt.led[j, i].mode = buf[at + 1];
                    mt.led[j, i].normally = new MT_Light { a = buf[at + 2], r = buf[at + 3], g = buf[at + 4], b = buf[at + 5] };
                    mt.led[j, i].breath = new MT_Light { a = buf[at + 6], r = buf[at + 7], g = buf[at + 8], b = buf[at + 9] };
                }
            }
            return mt;
        }
    }
}
