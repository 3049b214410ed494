using Helpers;

namespace RenraDex.Keyboard.MOON65
{
    /// <summary>
    /// The settings page. Its values (key delay, sleep, Win lock, Fn/Alt swap, light sleep,
    /// dynamic brightness) live in NavigationViewModel's dev_cfg and light_cfg, whose page thread
    /// sends them; factory reset and IAP mode are NavigationViewModel page commands.
    /// </summary>
    public class SettingViewModel : ViewModelBase
    {
        private static SettingViewModel _Instance;

        public static SettingViewModel Instance
        {
            get
            {
                if (_Instance == null)
                { _Instance = new SettingViewModel(); }
                return _Instance;
            }
        }
    }
}
