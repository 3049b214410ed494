/*
 * Exposes only the navigation view model, read from its static Instance on each access.
 */
namespace RenraDex.Pro84_2.IAP.Helpers
{
    /// <summary>
    /// 全局单例ViewModel管理
    /// </summary>
    public class ViewModelLocator
    {
        #region   导航界面
        public NavigationViewModel NavigationViewModel
        {
            get { return NavigationViewModel.Instance; }
        }
        #endregion
    }
}
