/*
 * Gives bindings one property that returns the shared IAP navigation view model.
 */
using RenraDex.Pro96MAX.IAP;

namespace RenraDex.Pro96MAX.IAP.Helpers
{
    public class ViewModelLocator
    {
        public NavigationViewModel NavigationViewModel => RenraDex.Pro96MAX.IAP.NavigationViewModel.Instance;
    }
}
