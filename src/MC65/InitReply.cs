using System;
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.MC65
{
    /// <summary>
    /// Reassembles a multi-packet init reply (INIT_INDEX: all/current packet count, size of the
    /// last packet, 12 data bytes from INIT_DATA) into a buffer, and reads MC65's structs from it.
    /// </summary>
    public static class InitReply
    {
        public const int PACK_DATA_LEN = 12;

        /// <summary>Copies one reply (data[0] is the report id) into buf; true on the last packet.</summary>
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
