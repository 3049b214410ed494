/*
 * Code-behind for a page that binds to NavigationViewModel.Instance and hands its load and unload
 * events to that object's commands.
 */
using System.Windows;
using System.Windows.Controls;
using System;

namespace RenraDex.Pro21.IAP
{
    public partial class NavigationView : Page
    {
        public NavigationView()
        {
            this.InitializeComponent();
            DataContext = NavigationViewModel.Instance;
            // Each load or unload runs the matching command with a null parameter, so the command
            // runs again every time the page is reloaded.
            Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void OnFloatCompleted(object sender,EventArgs e)
        {
            MainWindowViewModel.Instance.PageCmd.Execute("Home");
        }

    }

}
