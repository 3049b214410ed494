/*
 * Code-behind for the navigation page: it binds the page to the shared navigation view model and
 * passes its load and unload events to that view model's commands.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace RenraDex.Pro84.IAP
{
    /// <summary>
    /// NavigationView.xaml 的交互逻辑
    /// </summary>
    public partial class NavigationView : Page
    {
        public NavigationView()
        {
            this.InitializeComponent();
            DataContext = NavigationViewModel.Instance;
            Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // When the storyboard ends, asks the main window's page command to show the page keyed
            // IAPPage.
            MainWindowViewModel.Instance.PageCmd.Execute("IAPPage");
        }
    }
}
