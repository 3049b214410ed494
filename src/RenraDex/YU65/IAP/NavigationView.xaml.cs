/*
 * Code-behind for the IAP navigation page that binds it to the shared navigation view model and
 * forwards page lifecycle events to that view model's commands.
 */
using RenraDex.Helpers;
using RenraDex.YU65.IAP.Helpers;
using System;
using System.Windows.Controls;

namespace RenraDex.YU65.IAP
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
            // Page load and unload both run commands on the shared Instance with a null parameter.
            Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void OnPageNavigateComplete(object sender, EventArgs e)
        {
            // PageCmd takes the main page's enum value as a numeric string.
            MainWindowViewModel.Instance.PageCmd.Execute(((int)EnumUtil.MainPage.sor_IAP).ToString());
        }
    }
}
