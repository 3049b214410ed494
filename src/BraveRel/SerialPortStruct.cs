/*
 * Indicator LED colours, connection and power modes, and a layer-key record.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public struct indicator_led_t
    {
        public byte nullA;
        public byte r;
        public byte g;
        public byte b;
    }

    public struct indicator_t
    {
        /// <summary>
        /// An array reference that is null in default(indicator_t).
        /// </summary>
        public indicator_led_t[] led;
    }

    public enum conn_mode_t
    {
        USB_MODE = 0xF,
        BLE_MODE1 = 0x00,
        BLE_MODE2 = 0x01
    }//上位机使用的连接方式

    public enum power_mode_t
    {
        POWER_INVALID = 0xf0,
        
        HIGH_POWER_MODE = 0x00,
        LOW_POWER_MODE = 0x10,
        /// <summary>
        /// Masking with 0x10 gives HIGH_POWER_MODE (0) or LOW_POWER_MODE (0x10). POWER_INVALID
        /// (0xF0) also masks to 0x10, so it can only be told apart before masking.
        /// </summary>
        POWER_MODE_BIT = 0x10
    }//上位机使用的键盘功耗模式

    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte nullA;
    }
}
