/*
 * Exposes the shared NavigationViewModel.Instance as an instance property, so XAML bindings can
 * reach it.
 */
namespace RenraDex.SK87MAX_2.IAP.Helpers
{
    public class ViewModelLocator
    {
        public NavigationViewModel NavigationViewModel => NavigationViewModel.Instance;
    }
}
