/*
 * Exposes the shared NavigationViewModel instance as a property that XAML bindings can reach.
 */
namespace RenraDex.GD64SE.IAP.Helpers
{
    public class ViewModelLocator
    {
        public NavigationViewModel NavigationViewModel
        {
            get
            {
                return NavigationViewModel.Instance;
            }
        }
    }
}
