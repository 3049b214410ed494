/*
 * WPF page code-behind that binds to the shared NavigationViewModel singleton and passes its
 * lifecycle to it; after a fade-out completes, it asks MainWindowViewModel to switch pages.
 */
using System;
using RenraDex.Pro96.IAP.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace RenraDex.Pro96.IAP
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
            // Loaded and Unloaded can fire more than once in WPF, so these commands may run
            // repeatedly.
            Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void Window_FadeToOpacity0Completed(object sender, EventArgs e)
        {
            MainWindowViewModel.Instance.PageCmd.Execute("pgOV");
        }
    }
}
