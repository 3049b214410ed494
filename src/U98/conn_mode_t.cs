namespace RenraDex.Keyboard.U98
{
    public enum conn_mode_t
    {
        /// <summary>
        /// USB uses 0x0F; the two BLE values are 0 and 1.
        /// </summary>
        USB_MODE = 0x0F,

        BLE_MODE1 = 0x00,
        BLE_MODE2 = 0x01//!< 除蓝牙状态指示 灯，其它灯光状态需要跟 2.4G 状态一样
    };
}
