/*
 * LIGHT_INIT_CMD numbers five light init codes in a row, from 0x00 to 0x04.
 */
namespace RenraDex.Keyboard.Pro84
{
    #region 设备信号数据结构
    public enum LIGHT_INIT_CMD
    {
        MB_INIT_CMD = 0x00,
        MT_INIT_CMD,
        ME_INIT_CMD,
        MEC_SEQ_INIT_CMD,
        EQ_INIT_CMD,
    }
    #endregion
}
