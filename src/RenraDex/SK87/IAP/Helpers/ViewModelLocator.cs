/*
 * Exposes the static NavigationViewModel.Instance through an instance property on each read.
 */
namespace RenraDex.SK87.IAP.Helpers
{
    /// <summary>
    /// ViewModel 定位器
    /// </summary>
    public class ViewModelLocator
    {
        public NavigationViewModel NavigationViewModel { get => NavigationViewModel.Instance; }
    }
}
