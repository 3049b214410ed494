    /*
     * Power mode codes. POWER_MODE_BIT equals LOW_POWER_MODE, so a byte masked with 0x10 gives low
     * (0x10) or high (0).
     */
    namespace RenraDex.Keyboard.XKL68
    {
        public enum power_mode_t : int
        {
            /// <summary>
            /// POWER_INVALID (0xF0) also has bit 0x10 set, so masking alone cannot tell it apart
            /// from low power.
            /// </summary>
            POWER_INVALID = 0xF0,

            HIGH_POWER_MODE = 0,
            LOW_POWER_MODE = 0x10,
            POWER_MODE_BIT = 0x10, // 低功耗指令长度

        }
    }
