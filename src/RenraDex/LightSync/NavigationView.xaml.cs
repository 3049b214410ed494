/*
 * Code-behind for a page that takes the static NavigationViewModel.Instance as its DataContext and
 * forwards the page's Loaded and Unloaded events to that view model's commands. When its
 * storyboard handler runs, it asks MainWindowViewModel to switch to the Setting page.
 */
using RenraDex.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace RenraDex.LightSync
{
    /// <summary>
    /// NavigationView.xaml 的交互逻辑
    /// </summary>
    public partial class NavigationView : Page
    {
        public NavigationView()
        {
            InitializeComponent();
            DataContext = NavigationViewModel.Instance;
            Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
        }

        #region Storyboard Complete Event
        private void Storyboard_Completed(object sender, System.EventArgs e)
        {
            // MainPageType.Setting is cast to int before being passed to PageCmd.
            MainWindowViewModel.Instance.PageCmd.Execute((int)MainPageType.Setting);
        }
        #endregion
        private void textBtn_Click(object sender, RoutedEventArgs e)
        {

        }
        //主窗体导航
        private void frmHome_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Back, forward and refresh navigations are cancelled, so the frame only moves on a
            // new navigation.
            if (e.NavigationMode != NavigationMode.New)
                e.Cancel = true;
        }
    }
}
