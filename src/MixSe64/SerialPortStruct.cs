/*
 * Connection and power modes and a layer-key record.
 */
namespace RenraDex.Keyboard.MixSe64
{
    public enum conn_mode_t
    {
        USB_MODE = 0xF,
        BLE_MODE1 = 0x00,
        BLE_MODE2 = 0x01
    } //上位机使用的连接方式

    public enum power_mode_t
    {
        POWER_INVALID = 0xf0,

        HIGH_POWER_MODE = 0x00,
        LOW_POWER_MODE = 0x10,
        /// <summary>
        /// Equal to LOW_POWER_MODE, so Enum.ToString on 0x10 may print either name; masking with it
        /// separates high (0) from low (0x10).
        /// </summary>
        POWER_MODE_BIT = 0x10
    } //上位机使用的键盘功耗模式

    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        /// <summary>
        /// Takes the fourth byte, after is_actived, row and col.
        /// </summary>
        public byte is_up_trig;
    }
}
