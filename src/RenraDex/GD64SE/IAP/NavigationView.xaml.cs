/*
 * Page code-behind that binds to the shared navigation view model and forwards the page's Loaded
 * and Unloaded events to that model's commands.
 */
namespace RenraDex.GD64SE.IAP
{
using System.Windows;
using System.Windows.Controls;
using RenraDex;
using System.Windows.Media.Animation;
using System;

    public partial class NavigationView : Page
    {
        public NavigationView()
        {
            InitializeComponent();
            DataContext = NavigationViewModel.Instance;
            Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// Once a storyboard completes, passes "Unload" to the main window's page command.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            MainWindowViewModel.Instance.PageCmd.Execute("Unload");
        }
    }
}
