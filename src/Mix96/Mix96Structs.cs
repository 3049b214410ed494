using System;
using System.IO;

namespace RenraDex.Keyboard.Mix96
{
    /// <summary>
    /// KEY_PROG_INDEX.KEY_STEP..KEY_ROLL_DELAY of a Prog key: the fixed fields of ProgKey.
    /// </summary>
    public struct ProgKeyStruct
    {
        public UInt16 step;
        public byte isRoll;
        public byte nullA;
        public UInt16 rollDelay;
    }

    /// <summary>
    /// The fixed fields of a custom MixEnter key (ME_Custom): parallel flag, roll flag, steps, roll delay.
    /// </summary>
    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;
        public UInt16 step;
        public UInt32 rollDelay;
    }

    /// <summary>
    /// ME_INIT reply: a 12-byte header (ME_OFFSET.INIT_STRUCT_OFFSET), then the key cells.
    /// </summary>
    public struct MixEnterStruct
    {
        public UInt32 crc_value;
        public UInt16 allStep;
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        public byte nullA;
        public ME_KeyStruct[,] key;
    }

    /// <summary>
    /// The light-strip association of MixButtom (MB_MODE_CMD.ASSOCIATE): its mode byte.
    /// </summary>
    public struct MB_Associate
    {
        public byte mode;
        public byte nullA;
        public byte nullB;
        public byte nullC;
    }

    /// <summary>
    /// One MixEnter cell, field for field as ME_KeyStruct.
    /// </summary>
    [Serializable]
    public class ME_Key
    {
        public byte locked;
        public byte mode;
        public byte nullA;
        public byte nullB;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ME_Custom custom;
    }

    /// <summary>
    /// MediaKey.index of a media key: 1 a consumer key, 2 a system key (as MediaModeViewModel reads them).
    /// </summary>
    public enum MediaFnCmd
    {
        MEDIA_CSC_CLLBK = 0x01,
        MEDIA_CSE_MODE = 0x02
    }

    /// <summary>
    /// MediaKey.data of a consumer key, in the order of the page's check boxes 0-8.
    /// </summary>
    public enum MediaCscCllbk
    {
        TMMD = 0x00,
        MUTE = 0x02,
        VOLU = 0x04,
        VOLD = 0x01,
        STOP = 0x08,
        NEXT = 0x10,
        BACK = 0x20,
        PLAY = 0x40,
        PAUSE = 0x80
    }

    /// <summary>
    /// MediaKey.data of a system key, in the order of the page's check boxes 9-11.
    /// </summary>
    public enum MediaCseMode
    {
        NULL = 0x02,
        SHIFT = 0x08,
        WIN = 0x04
    }

    /// <summary>
    /// ModKey.mode, as the mod page sets it: 0 the key's own code, 1 remapped, 2 hot key (with interval).
    /// </summary>
    public enum ModMode : byte
    {
        Default = 0,
        Change = 1,
        Hot = 2
    }

    /// <summary>
    /// Which LEDs the MixTop page's selection covers: none yet, the single key, the WASD group or all.
    /// </summary>
    public enum MT_STATE : byte
    {
        NONE = 0,
        SINGLE_KEY = 1,
        WASD = 2,
        ALL = 3
    }

    /// <summary>
    /// Byte positions of a MixEnter row (as ME_INDEX): head, master command, sub-command, step count, key, lock.
    /// </summary>
    public enum SEND : byte
    {
        SEND_MARK_H = (byte)ME_INDEX.PACK_HEAD,
        SEND_MARK_L = (byte)ME_INDEX.MASTER,
        SEND_CMD = (byte)ME_INDEX.ME_CMD,
        SEND_ALL_STEP_L = (byte)ME_INDEX.ME_ALL_STEP,
        SEND_ALL_STEP_H = (byte)ME_INDEX.ME_ALL_STEP + 1,
        SEND_PHY_COL_NUM = (byte)ME_INDEX.KEY_COL,
        SEND_PHY_ROW_NUM = (byte)ME_INDEX.KEY_ROW,
        SEND_LOCK = (byte)ME_INDEX.IS_LOCK
    }

    /// <summary>
    /// The head of a MixEnter row: the command report (HEAD_CMD.MASTER_PROC) and MASTER_CMD.ME.
    /// </summary>
    public enum MARK : byte
    {
        MARK_H = (byte)HEAD_CMD.MASTER_PROC,
        MARK_L = (byte)MASTER_CMD.ME
    }

    /// <summary>
    /// MixEnter sub-commands (ME_INDEX.ME_CMD) in PROG_CMD's terms: a key's lock is a single-key set, the factory
    /// setting resets all keys, a reload after an import sets all keys.
    /// </summary>
    public enum CMD : byte
    {
        CMD_SET_KEY_LOCK = (byte)PROG_CMD.PROG_SINGE_SET,
        CMD_SET_MIX_ENTER_FACTORY = (byte)PROG_CMD.PROG_ALL_RESET,
        CMD_ME_RELOAD = (byte)PROG_CMD.PROG_ALL_SET
    }

    /// <summary>
    /// The Adler-32 checksum of a cached memory file, the value the device keeps for that memory (Patch compares the
    /// two; the init sends it after writing the cache).
    /// </summary>
    public static class Adler32_R
    {
        public static uint GetAlder32_ValueFromProgFile(string path)
        {
            uint a = 1, b = 0;
            foreach (byte x in File.ReadAllBytes(path))
            {
                a = (a + x) % 65521;
                b = (b + a) % 65521;
            }
            return (b << 16) | a;
        }
    }
}
