/*
 * Offsets in a device info packet: serial number from 2, ROM version at 8.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum DEV_INFO_CMD_INDEX : int
    {
        DI_SERIAL_NUM = 2,
        DI_ROM_VER = 8,
    }
}
