/*
 * Exposes the shared navigation view model as an instance property that XAML bindings can reach.
 */
namespace RenraDex.BraveRel_Max.IAP.Helpers;

public class ViewModelLocator
{
    public NavigationViewModel NavigationViewModel => NavigationViewModel.Instance;
}
