/*
 * Value types for key setup: power and connection byte codes, a layer key position, and KeyStruct.
 * KeyStruct nests MediaKeyStruct, ModeKeyStruct and ProgKeyStruct as separate fields, so all three
 * settings are held at once, even though the buffer offsets for them overlap.
 */
using System;

namespace RenraDex.Keyboard.LT64 {
    #region Layer

    public enum power_mode_t
    {
        HIGH_POWER_MODE = 0X00,
        LOW_POWER_MODE  = 0X10,
        /// <summary>
        /// Equal to LOW_POWER_MODE. Masking a byte with 0x10 leaves only 0x00 or 0x10; for example,
        /// 0x13 &amp; 0x10 = 0x10.
        /// </summary>
        POWER_MODE_BIT  = 0X10,
        POWER_INVALID   = 0XF0,
    }

    public enum conn_mode_t
    {
        USB_MODE   = 0x0F,
        BLE_MODE1  = 0x00,
        BLE_MODE2  = 0X01,
    }
    public struct layer_key_t {
        public byte is_actived;

        public byte row;
        public byte col;

        public byte is_up_trig;
    }
    #endregion

    #region KEY
    public struct KeyStruct {
        public byte mode;
        public byte locked;

        public MediaKeyStruct media;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    }

    public struct MediaKeyStruct {
        public byte index;
        public byte data;
    }

    public struct ModeKeyStruct {
        public byte type;//0-key 1-mouse
        public byte keyRow;
        public byte keyCol;

        //mouse user(key both)
        public byte mouseButton;
        public ushort mouseX;
        public ushort mouseY;
        public byte mouseWheel;

        public byte mode;
        public ushort interval;
    }

    /// <summary>
    /// Under sequential layout this is 32 bytes: 8 bytes from step to nullC, plus six private
    /// UInt32 fields.
    /// </summary>
    public struct ProgKeyStruct {
        public ushort step;
        public byte isRoll;

        public byte isComboMode;
        public ushort rollDelay;
        public byte nullB;
        public byte nullC;
        private UInt32 nullD;
        private UInt32 nullE;
        private UInt32 nullF;
        private UInt32 nullG;
        private UInt32 nullH;
        private UInt32 nullI;
       
    }

    #endregion
}
