/*
 * Page code-behind that hands its lifecycle to the shared NavigationViewModel: unload and the end
 * of the load storyboard run that view model's commands, and navigation from this page is limited
 * to new requests.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
namespace RenraDex.Keyboard.MixSe64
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
            Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void Page_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Back, Forward and Refresh requests are all cancelled here, so journal history cannot
            // change the shown page.
            if(e.NavigationMode != NavigationMode.New)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Opens the keyboard (the page's LoadedCmd) after the load storyboard ends.
        /// </summary>
        private void PageAnimation_Completed(object sender, EventArgs e)
        {
            NavigationViewModel.Instance.LoadedCmd.Execute(null);
        }

        private void btnAppBartest_Click(object sender, RoutedEventArgs e)
        {
        }
        }
}
