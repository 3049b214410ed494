namespace RenraDex.Keyboard.ID68
{
    /// <summary>
    /// Table sizes the marshalled structs name: the 5 x 15 key table (KeyList, FullKeyProgViewModel)
    /// and the 32 combo entries ComboKeyProgViewModel walks.
    /// </summary>
    public static class DevCMD
    {
        public const int FULL_KEY_CNT = 5 * 15;
        public const int CBK_LAYER_CNT = 32;
    }
}
