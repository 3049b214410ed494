/*
 * Code-behind for a page that binds to the shared navigation view model and forwards the page's
 * Loaded and Unloaded events to its commands. When a storyboard completes, it asks the main window
 * view model to show "NavigationView".
 */
using RenraDex;
using RenraDex.Keyboard.SK87;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.SK87MAX.IAP
{
    /// <summary>
    /// Interaction logic for NavigationView.xaml
    /// </summary>
    public partial class NavigationView : Page
    {
        public NavigationView()
        {
            InitializeComponent();
            DataContext = NavigationViewModel.Instance;
            // These handlers fire on every load and unload of the page, not only the first one.
            Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void CustomStoryboard1_Completed(object sender, EventArgs e)
        {
            // The page name is passed as a plain string to PageCmd.
            MainWindowViewModel.Instance.PageCmd.Execute("NavigationView");
        }
    }
}
