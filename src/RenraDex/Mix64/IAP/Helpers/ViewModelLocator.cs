/*
 * Exposes the one shared NavigationViewModel instance as a property that bindings can reach.
 */
namespace RenraDex.Mix64.IAP.Helpers
{
	public class ViewModelLocator
	{
		public NavigationViewModel NavigationViewModel => RenraDex.Mix64.IAP.NavigationViewModel.Instance;
	}
}
