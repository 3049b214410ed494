namespace RenraDex.Keyboard.MOON65
{
    /// <summary>
    /// Media groups of a combo key (media_key.index) and, after them, the option slots of the
    /// combo media page (CBKMediaViewModel.MediaKey_Checked, 15 slots).
    /// </summary>
    public enum media_key_cmd
    {
        MEDIA_KEY_01 = 1,
        MEDIA_KEY_02 = 2,
        MEDIA_KEY_01_MUTE,
        MEDIA_KEY_01_VOLUME_DOWN,
        MEDIA_KEY_01_VOLUME_UP,
        MEDIA_KEY_01_PLAY_PAUSE,
        MEDIA_KEY_01_NEXT,
        MEDIA_KEY_01_PREVIOUS,
        MEDIA_KEY_01_STOP,
        MEDIA_KEY_01_MENU,
        MEDIA_KEY_01_EMAIL,
        MEDIA_KEY_02_BROWSER_HOME,
        MEDIA_KEY_02_BROWSER_BACK,
        MEDIA_KEY_02_BROWSER_FORWARD,
    }

    /// <summary>
    /// The media_key.data code of each option: one bit per option, in the order
    /// KeyList.MEDIA_CHAR_LIST shows them (combo_key.CMDText reads them back through it); group 1
    /// has one option more than bits, which takes 0x00 as MediaModeViewModel's group 1 does.
    /// </summary>
    public enum media_key_value : byte
    {
        MEDIA_KEY_01_MUTE = 0x01,
        MEDIA_KEY_01_VOLUME_UP = 0x02,
        MEDIA_KEY_01_VOLUME_DOWN = 0x04,
        MEDIA_KEY_01_PLAY_PAUSE = 0x08,
        MEDIA_KEY_01_STOP = 0x10,
        MEDIA_KEY_01_PREVIOUS = 0x20,
        MEDIA_KEY_01_NEXT = 0x40,
        MEDIA_KEY_01_MENU = 0x80,
        MEDIA_KEY_01_EMAIL = 0x00,
        MEDIA_KEY_02_BROWSER_HOME = 0x02,
        MEDIA_KEY_02_BROWSER_BACK = 0x04,
        MEDIA_KEY_02_BROWSER_FORWARD = 0x08,
    }

    /// <summary>combo_key.is_actived</summary>
    public enum IS_KEY_ACTIVED : byte
    {
        _INACTIVED = 0,
        _ACTIVED = 1,
    }

    /// <summary>The state byte of a captured key event (1 = pressed, as the hook reports it).</summary>
    public enum KEY_STATE_T : byte
    {
        KEY_UP = 0,
        KEY_DOWN = 1,
    }
}
