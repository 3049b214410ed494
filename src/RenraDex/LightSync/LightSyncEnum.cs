using System;

namespace RenraDex.LightSync
{
    /// <summary>
    /// LightSync 同步协议
    /// </summary>
    /// <description>根据《UMDL》S1协议定义 有部分微调。2022-02-21 size(l)=255b 指令包空间为15KB 分配编程空间预留了48KB 起始编程地址 0x800BF00</description>

    #region 基础相关信息
    public enum FKP_OFFSET : int
    {
        INIT_STRUCT_OFFSET = 8
    }

    public enum DEV_INDEX : int
    {
        PACK_HEAD = 0x00,
        MASTER,
        DEV_MODE,
        KEY_MEM_NUM ,
        BRIGHT,
        BRIGHT_SCALE ,
        MC_BRIGHT ,
        MC_IS_SYNC ,
        LIGHT_ACTIVE_ENTIRE ,
        KEY_DELAY ,
        /// <summary>
        /// Per the note, the host packs this field at 0x09 but the device expects 0x0A, so any code
        /// that writes EEPROM data has to shift it by one. ME_SPREAD_SPEED below is treated the
        /// same way, with 0x0B becoming 0x0C.
        /// </summary>
        ME_ARGB_SPEED = 0x0A ,  //备注：单片机指令为 0x0A 上位机打包发送时为 0x09 修改eeprom数据写入时需要额外处理 
        ME_SPREAD_SPEED = 0x0C , //备注：单片机指令为 0x0C 上位机打包发送时为 0x0B 修改eeprom数据写入时需要额外处理 
        /// <summary>
        /// The two speed fields before this one take two bytes each, so this index starts at 0x0E.
        /// </summary>
        MT_BREATH_SPEED = 0x0E ,
        MT_GRADIENT_SPEED,
        /// <summary>
        /// FN_MB_MODE and FN_MC_MODE are set at 0x11 and 0x13, so each has two bytes of room.
        /// </summary>
        FN_MB_MODE = 0x11,
        FN_MC_MODE = 0x13
    }

    public struct DevCfg
    {
        public byte devMode;                    //设备模式-枚举 Conn_Mode_t
        public byte keyMemNum;                  //键位内存 Num
        public byte bright;                     //键盘总体亮度值
        public byte brightScale;                //键盘总体亮度值-缩放倍数
        public byte circleBright;               //圆环RGB亮度值
        public byte circleSync;                 //圆环RGB是否同步(如果同步底层模式变化,则圆环关闭)
        public byte lightActivedEntire;         //全灯状态 开/关 
        public byte keyDelay;                   //键盘模式按键消抖延时值
        /// <summary>
        /// These two speed fields are UInt16 even though their range is 0 to 255, which matches the
        /// two-byte slots in DEV_INDEX.
        /// </summary>
        public UInt16 meArgbSpeed;              //逐键补光 多色呼吸速度（0-255）
        public UInt16 meSpreadSpeed;            //逐键补光 扩散速度（0-255）
        public byte mtBreathSpeed;              //区域补光 呼吸速度（0-255）
        public byte mtGradientSpeed;            //区域补光 逐键渐变速度（0-255）
    }

    #endregion

    #region 快速连接相关指令

    /// <summary>
    /// 共136个字节
    /// </summary>
    public enum FAST_CONN_CMD_INDEX : int
    {
        FC_DEV_MODE = 0x02,     //枚举 Conn_Mode_t
        FC_MB_ACTIVE = 0x03,
        FC_MB_MODE ,            //底层混合模式枚举值
        /// <summary>
        /// The two EQ speeds take two bytes each, at 5–6 and 7–8.
        /// </summary>
        FC_EQ_STREAM_SPEED = 0x05,
        FC_EQ_SPEC_SPEED = 0x07,
        FC_EQ_SPEC_COUNT = 0x09 ,
        FC_EQ_MAIN_GAIN ,
        FC_EQ_SPEC_GAIN 
    }

    #endregion

    #region 电量相关指令

    public enum BAT_CMD_INDEX : int
    {
        /// <summary>
        /// The battery level is read from byte 2, right after the head and master bytes.
        /// </summary>
        BAT_LEVEL = 0x02
    }
    #endregion

    #region CRC32校验相关指令

    public enum CRC_INDEX : int
    {
        CRC_LAYER = 0x02,
        /// <summary>
        /// CRC_VALUE directly follows CRC_LAYER at index 3.
        /// </summary>
        CRC_VALUE
    }

    #endregion
    #region Lib通用初始化指令
    /// <summary>
    /// 关于页面 指令结构
    /// </summary>
    public enum AboutPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    #endregion

    #region 键盘按键自定义
    /// <summary>
    ///全键程序 => 指令
    /// </summary>
    /// <summary>
    /// 键盘按键自定义菜单枚举指令 SETTING
    /// </summary>
    public enum FullKeyProgPageCmd : int
    {
        OPEN = 0x10,
        /// <summary>
        /// The entries count on from 0x10 (MOD is 0x11, through SELECTOR_RETURN at 0x15), and the
        /// close codes follow the shared 0x1D, 0x1E, 0x1F pattern.
        /// </summary>
        MOD,
        PROG,
        RESET,
        LOCK,
        SELECTOR_RETURN,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER,
        CLOSE = 0x1F
    }
    #endregion
}
