/*
 * Code-behind for the IAP navigation page. It binds to the shared navigation view model, forwards
 * page load and unload to that view model's commands, and requests a page change once a storyboard
 * finishes.
 */
using System;
using System.Windows.Controls;

namespace RenraDex.MixSe64.IAP
{
    public partial class NavigationView : Page
    {
        public NavigationView()
        {
            this.InitializeComponent();
            DataContext = NavigationViewModel.Instance;
            Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void OnNavigationStoryboardCompleted(object sender, EventArgs e)
        {
            // The target page is a string-table entry looked up by number and passed as the
            // command parameter.
            MainWindowViewModel.Instance.PageCmd.Execute(Messages.StringTable.Get(16896));
        }
    }
}
