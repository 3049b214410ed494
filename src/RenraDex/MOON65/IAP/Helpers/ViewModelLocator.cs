/*
 * Exposes the MOON65 IAP navigation view model to XAML by forwarding to its static Instance.
 */
using RenraDex.MOON65.IAP;

namespace RenraDex.MOON65.IAP.Helpers
{
    /// <summary>
    /// 视图模型类（定位器）
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// 导航控制的实例
        /// </summary>
        public NavigationViewModel NavigationViewModel
        {
            get
            {
                return NavigationViewModel.Instance;
            }
        }

    }
}
