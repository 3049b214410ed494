/*
 * Byte offsets in a key prog packet. From 9 on, the key target, mouse target, prog and media
 * layouts overlap: DES_ROW and DES_MOUSE_BUTTON are both 10, and KEY_STEP and MEIDA_BYTE are both
 * 9. The same bytes therefore mean different things in each layout.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum KEY_PROG_INDEX : int
    {
        PACK_HEAD = 0,
        MASTER,
        KEY_CMD_TYPE = 2,
        KEY_MEM = 3,
        KEY_ALL_STEP = 4,	// and 5			// 完成指令一共需要多少步，如果是大小写转化一些组合键的指令需要好几步操作
        KEY_ROW = 6,
        KEY_COL = 7,						// 记录需要编程的按键行列值
        KEY_MODE = 8,	// 1=mod, 2=key, 3=me, 4=mb, 5=mt
        KEY_TYPE = 9,
        DES_ROW = 10,
        DES_COL = 11,
        DES_MOUSE_BUTTON = 10,
        DES_MOUSE_X = 11,   // and 12
        DES_MOUSE_Y = 13,   // and 14
        DES_MOUSE_WHEEL = 15,
        MODE = 16,
        KEY_HOT_INTERVAL = 17,  // and 18   
        KEY_STEP = 9, // 数据按8个byte排列
        KEY_IS_ROLL = 11,
        KEY_IS_COMBO_MODE = 12,
        KEY_ROLL_DELAY = 13,   // 数据按16位排列
        MEIDA_BYTE = 9,
        MEIDA_DATA = 10,
        MEIDA_UP_CLEAR = 11,
        MEIDA_NULL = 12,
    }

}
