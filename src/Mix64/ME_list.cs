/*
 * Provides a 5-row by 14-column table of key labels indexed [row, column]. ME_CustomStep uses it
 * to name each step's key, and empty strings mark positions with no key.
 */
namespace RenraDex.Keyboard.Mix64
{
    public class ME_list
    {
        public ME_list() { }
        public static readonly string[,] keyStr = new string[,]   
        {
            {"ESC","1","2","3","4","5","6","7","8","9","0","-","=","BACK"},
            {"TAB","Q","W","E","R","T","Y","U","I","O","P","[","]","\\"},
            {"CAPS","A","S","D","F","G","H","J","K","L",";","'","","RETURN"},
            {"LSHIFT","Z","X","C","V","B","N","M",",",".","/","RSHIFT","UP","`"},
            {"LCTRL","LWIN","LALT","","","SPACE","","","","RALT","RCTRL","LEFT","DOWN","RIGHT"}
        };
    }
}
