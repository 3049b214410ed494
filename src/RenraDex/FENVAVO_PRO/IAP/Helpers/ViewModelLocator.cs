/*
 * Exposes the shared NavigationViewModel instance through an instance property, so consumers of a
 * locator object can reach it.
 */
namespace RenraDex.FENVAVO_PRO.IAP.Helpers
{
    public class ViewModelLocator
    {
        public NavigationViewModel NavigationViewModel
        {
            get { return RenraDex.FENVAVO_PRO.IAP.NavigationViewModel.Instance; }
        }
    }
}
