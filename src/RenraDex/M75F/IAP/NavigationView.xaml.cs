/*
 * WPF page code-behind that binds to the shared NavigationViewModel, relays load and unload to its
 * commands, and asks the main window to show HomePage after a storyboard completes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace RenraDex.M75F.IAP
{
    /// <summary>
    /// NavigationView.xaml 的互動邏輯
    /// </summary>
    public partial class NavigationView : Page
    {
        public NavigationView()
        {
            InitializeComponent();
            DataContext = NavigationViewModel.Instance;
            // Both lifecycle handlers pass null as the command parameter.
            Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            MainWindowViewModel.Instance.PageCmd.Execute("HomePage");
        }
    }
}
