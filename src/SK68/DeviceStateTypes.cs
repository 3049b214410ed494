namespace RenraDex.Keyboard.SK68
{
    //缓冲模式
    public enum conn_mode_t
    {
        /// <summary>
        /// USB mode is 0x0F, while the Bluetooth modes count up from 0.
        /// </summary>
        USB_MODE = 0xf,   //USB模式
        BLE_MODE1 = 0x0,  //蓝牙（配合遥控器指示灯）
        BLE_MODE2,   //蓝牙（断开遥控器指示灯）
    }

    /// <summary>
    /// LOW_POWER_MODE and POWER_MODE_BIT are both 0x10, so testing that bit tells low power (set)
    /// from high power (clear); POWER_INVALID 0xF0 also has the bit set.
    /// </summary>
    public enum power_mode_t
    {
        POWER_INVALID = 0xf0,          //无效
        HIGH_POWER_MODE = 0x00,      //系统电压大于3.7V，高电压模式
        LOW_POWER_MODE = 0x10,       //系统电压小于3.7V，低电压模式(20%左右的亮度)
        POWER_MODE_BIT = 0x10,       //系统电压控制按键打印
    }

    //层设置
    public struct layer_key_t
    {
        public byte is_actived;	//是否被激活（0x00：未激活，0x01：激活）
        public byte row;		//行
        public byte col;		//列
        public byte nullA;		//空
    }

    //指示灯设置
    public struct indicator_led_t
    {
        public byte nullA;       //空
        public byte r;       //R
        public byte g;       //G
        public byte b;       //B
    }

    /// <summary>
    /// led starts as null and must be allocated before use.
    /// </summary>
    public struct indicator_t
    {
        public indicator_led_t[] led;
    }
}
