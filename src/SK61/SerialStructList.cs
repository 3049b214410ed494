/*
 * Declares the SK61 share of the serial packet vocabulary: offsets for the device-info packet, the
 * matching DevCfg settings struct, CRC and fast-connect offsets, and a reset offset. Every value
 * equals that of the same-named SK108 enum.
 */
using System;

namespace RenraDex.Keyboard.SK61
{
    #region Enum Type

    #endregion

    #region 数据包传输
    // 设备信息参数 - 各种全局参数，每一层的初始化情况
    public enum DEV_INDEX
    {
        PACK_HEAD = 0x00,               // 数据包头
        MASTER = DEV_INDEX.PACK_HEAD + 1,                  // 指令

        // 数据
        DEV_MODE = DEV_INDEX.MASTER + 1,     // 设备工作模式
        KEY_MEM_NUM = DEV_INDEX.DEV_MODE + 1,               // 按键宏的内存数量
        BRIGHT = DEV_INDEX.KEY_MEM_NUM + 1,                  // 设备亮度
        LIGHT_MODE = DEV_INDEX.BRIGHT + 1,                   // 小键灯效
        MC_BRIGHT = DEV_INDEX.LIGHT_MODE + 1,                // 底部光环亮度
        MC_IS_SYNC = DEV_INDEX.MC_BRIGHT + 1,                // 底部光环是否与其他灯效同步

        MULTIPLEX_CONFIG = DEV_INDEX.MC_IS_SYNC + 1,         // 多组配置
        KEY_DELAY = DEV_INDEX.MULTIPLEX_CONFIG + 1,          // 按键录制的延时功能

        ME_ARGB_SPEED = DEV_INDEX.KEY_DELAY + 1,            // 单键光效-ARGB速度
        ME_SPREAD_SPEED = DEV_INDEX.ME_ARGB_SPEED + 2,      // 单键光效-飞溅效果
        MT_BREATH_SPEED = DEV_INDEX.ME_SPREAD_SPEED + 2,    // 键灯呼吸速度
        MT_GRADIENT_SPEED = DEV_INDEX.MT_BREATH_SPEED + 1,  // 键灯渐变速度

        // 光效同步模式
        FN_MB_MODE = DEV_INDEX.MT_GRADIENT_SPEED + 2,       // 底部灯光
        FN_MC_MODE = DEV_INDEX.FN_MB_MODE + 2,               // 底部光环
    };

    // 设备信息的数据队列
    public struct DevCfg
    {
        /// <summary>
        /// Fields follow DEV_INDEX order from offset 2. The two ushort speeds fill offsets 10-11
        /// and 12-13.
        /// </summary>
        public byte devMode;        // 设备工作模式
        public byte keyMemNum;      // 记录按键宏的个数
        public byte bright;         // 设备亮度
        public byte light_mode;     // 小键灯效
        public byte circleBright;   // 底部光环亮度
        public byte circleSync;     // 底部光环是否与其他灯效同步

        public byte multiPlexConfig;// 多组配置
        public byte keyDelay;       // 按键录制的延时功能

        public ushort meArgbSpeed;  // "单键光效-ARGB速度"
        public ushort meSpreadSpeed;    // "单键光效-飞溅效果"
        public byte mtBreathSpeed;
        public byte mtGradientSpeed;

        public byte syncActiveMode; // 光效同步模式
        public byte nullA;
    };

    // 层码校验数据包
    public enum CRC_INDEX
    {
        CRC_LAYER = 2,
        CRC_VALUE = 3,
    }

    // UI页面按键映射关系的重置结构体，每个界面一个界面组的重置
    public enum FKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 8
    }

    // 快速连接设备的信息
    public enum FAST_CONN_CMD_INDEX
    {
        /// <summary>
        /// Offsets 5 and 7 start two-byte speeds. FC_EQ_SPEC_GAIN at 11 runs up to
        /// FC_LIGHT_SYNC_ACTIVE at 17.
        /// </summary>
        FC_DEV_MODE = 2,            // 设备的工作模式
        FC_MB_ACTIVE = 3,           // 底槽灯光
        FC_MB_MODE = 4,             // EQ频谱模式的四种模式
        FC_EQ_STREAM_SPEED = 5,
        FC_EQ_SPEC_SPEED = 7,
        FC_EQ_SPEC_COUNT = 9,
        FC_EQ_MAIN_GAIN = 10,       // EQ的增益
        FC_EQ_SPEC_GAIN = 11,
        FC_LIGHT_SYNC_ACTIVE = 17,
        FC_ROM_VERSION = 18         // 保存固件的版本
    }
    #endregion
}
