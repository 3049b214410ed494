/*
 * Exposes only the navigation view model's static Instance for XAML binding.
 */
namespace RenraDex.Pro84.IAP.Helpers
{
   public class ViewModelLocator
    {
        public NavigationViewModel NavigationViewModel => NavigationViewModel.Instance;
    }
}
