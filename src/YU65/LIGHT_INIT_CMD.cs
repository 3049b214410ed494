/*
 * Light init sub-codes 0 to 4 for the MB, MT, ME, sequence and EQ data.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum LIGHT_INIT_CMD : int
    {
        MB_INIT_CMD = 0,
        MT_INIT_CMD = 1,
        ME_INIT_CMD = 2,
        MEC_SEQ_INIT_CMD = 3,
        EQ_INIT_CMD = 4,
    }

}
