using Helpers;

namespace RenraDex.MOON65.IAP
{
    /// <summary>
    /// The page of a MOON65 in its bootloader (IAP). The bootloader protocol and the firmware
    /// images are not in the tree, so the page offers only the way back to the device list.
    /// </summary>
    public class NavigationViewModel : ViewModelBase
    {
        private static NavigationViewModel _Instance;

        public static NavigationViewModel Instance
        {
            get
            {
                if (_Instance == null)
                { _Instance = new NavigationViewModel(); }
                return _Instance;
            }
        }
    }

    /// <summary>
    /// The main view's page commands the IAP page hands on.
    /// </summary>
    public static class Pages
    {
        /// <summary>Leaves the IAP page for the device list.</summary>
        public const string Home = nameof(MainPageCMD.MOON65_IAP_EXIT);
    }
}
