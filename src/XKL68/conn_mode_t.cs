    /*
     * Connection mode codes: USB is 0x0F, and the two BLE modes are 0 and 1.
     */
    namespace RenraDex.Keyboard.XKL68
    {
        public enum conn_mode_t : int
        {
            USB_MODE = 0x0F,
            BLE_MODE1 = 0x00,
            BLE_MODE2 = 0x01,
        }

    }
