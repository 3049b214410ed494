/*
 * Gives bindings an object whose one property returns NavigationViewModel.Instance.
 */
using RenraDex.SK87MAX.IAP;

namespace RenraDex.SK87MAX.IAP.Helpers
{
    public class ViewModelLocator
    {
        public NavigationViewModel NavigationViewModel => NavigationViewModel.Instance;
    }
}
