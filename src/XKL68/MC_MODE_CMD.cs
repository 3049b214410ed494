/*
 * Mode codes 1 to 13 for the MC lighting. MixCircle holds one MC_Light per code, but its first six
 * blocks follow a different order.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum MC_MODE_CMD : int
    {
        APM_GRADIENT  = 1,
        APM_STREAM     = 2 ,
        BREATH        = 3 ,
        GRADIENT      = 4,
        STREAM        = 5 ,
        STAR      = 6 ,
        NORMALLY      = 7 ,
        BLINK       = 8,
        APM_REPTILE       = 9,
        TIMER         = 10,
        BUMP          = 11,
        LAZER         = 12,
        HORSE         = 13,
        
    }
}
