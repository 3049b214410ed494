using Helpers;

namespace RenraDex.M75F.IAP
{
    /// <summary>
    /// The page of an M75F in its bootloader (IAP). The bootloader protocol and the firmware images
    /// are not in the tree, so the page offers only the way back to the device list.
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
}
