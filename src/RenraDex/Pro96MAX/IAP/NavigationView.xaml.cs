/*
 * Ties the IAP navigation page to the shared navigation view model and passes page load and unload
 * to that model's commands, each run with a null parameter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace RenraDex.Pro96MAX.IAP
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
        void sb_Completed(object sender, EventArgs e)
        {
            // Completion handler that runs the main window's page command with the argument "5".
            MainWindowViewModel.Instance.PageCmd.Execute("5");
        }
    }
}
