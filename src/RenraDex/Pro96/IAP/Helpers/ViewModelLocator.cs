/*
 * Exposes the shared NavigationViewModel singleton through an instance property, so data bindings
 * can reach it.
 */
namespace RenraDex.Pro96.IAP.Helpers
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
