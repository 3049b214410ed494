/*
 * Exposes only the IAP navigation view model and forwards each read to its static Instance.
 */
namespace RenraDex.MixSe64.IAP.Helpers
{
    public class ViewModelLocator
    {
        public NavigationViewModel NavigationViewModel => NavigationViewModel.Instance;
    }
}
