/*
 * Backs a page bound to the shared NavigationViewModel singleton: load and unload run its
 * commands, a finished storyboard asks MainWindowViewModel's PageCmd for "HomeView", and non-new
 * navigation is blocked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace RenraDex.Keyboard.FENVAVO_MINI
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

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // Runs when the storyboard wired to this handler ends, passing the page name as the
            // command parameter.
            MainWindowViewModel.Instance.PageCmd.Execute("HomeView");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Page_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            //禁止后退
            if (e.NavigationMode != NavigationMode.New)
            {
                // Same guard as G24IDView: any mode but New, such as Back or Refresh, is
                // cancelled.
                e.Cancel = true;
            }
        }
    }
}
