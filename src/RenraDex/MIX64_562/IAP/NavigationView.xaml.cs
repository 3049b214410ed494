/*
 * Binds this page to the shared NavigationViewModel and forwards the page's Loaded and Unloaded
 * events to that model's commands, with no parameter.
 */
using System;
using System.Windows.Controls;
using RenraDex.MIX64_562.IAP.Helpers;
using System.Windows.Media.Animation;

namespace RenraDex.MIX64_562.IAP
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

        private void FadeInAnimation_Completed(object sender, EventArgs e)
        {
            // When the animation ends, the key "Navigation" is passed to the main window's page
            // command.
            MainWindowViewModel.Instance.PageCmd.Execute("Navigation");
        }
    }
}
