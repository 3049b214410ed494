namespace RenraDex.Keyboard.Mix64
{
    /// <summary>
    /// Mix64's key table is the 64-key layout of MixSe64's KeyList (keyStr rows 1-5 are the 5 x 14 grid
    /// FullKeyProg and MixEnter walk); its static tables and index helpers are reached through this name.
    /// </summary>
    public class KeyList : RenraDex.Keyboard.MixSe64.KeyList
    {
        /// <summary>
        /// The wParam of a hooked event: the Win32 message of a key or left-button press or release.
        /// </summary>
        public enum EventID
        {
            KEYEVENTF_KEYDOWN = 0x0100,
            KEYEVENTF_KEYUP = 0x0101,
            EVENT_MOUSE_L_DOWN = 0x0201,
            EVENT_MOUSE_L_UP = 0x0202,
        }
    }
}
