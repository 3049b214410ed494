namespace RenraDex.Keyboard.SK61
{
    // 键的模式 (Key.mode) 与改键模式 (ModKey.mode)
    public static class FullKeyCommon
    {
        public enum KEY_MODE_TYPE
        {
            MOD = 0,
            PROG = 1,
            MEDIA = 2,
        }

        public enum KEY_MOD_MODE_TYPE
        {
            NOR = 0,
            CHAN = 1,
            HOT = 2,
        }
    }
}
