/*
 * Exposes the shared NavigationViewModel singleton as a property for XAML binding.
 */
namespace RenraDex.M75F.IAP.Helpers
{
    public class ViewModelLocator
    {
        public NavigationViewModel NavigationViewModel => NavigationViewModel.Instance;
    }
}
