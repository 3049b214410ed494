/*
 * Code-behind for the About page: it binds the page to the shared AboutViewModel singleton and
 * forwards the page's Loaded and Unloaded events to that view model's commands.
 */
using RenraDex.Utility;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.MixSe64
{
    /// <summary>
    /// About64.xaml 的交互逻辑
    /// </summary>
    public partial class About : Page
    {
        public About()
        {
            this.InitializeComponent();
            DataContext = AboutViewModel.Instance;
            // Both commands receive null, so no element of this page is handed to the view model.
            Loaded += (s, e) => AboutViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => AboutViewModel.Instance.UnloadedCmd.Execute(null);
        }

        #region 触发-响应
        private void gd_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
        #endregion
    }
}
