/*
 * Open and close codes for the MB cross page: 16 and 31.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum MB_CrossPageCmd : int
    {
        OPEN = 16,
        CLOSE = 31,
    }

}
