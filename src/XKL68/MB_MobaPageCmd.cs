/*
 * Open and close codes for the MB moba page: 16 and 31.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum MB_MobaPageCmd : int
    {
        OPEN = 16,
        CLOSE = 31,
    }
}
