/*
 * Hosts the top navigation page backed by the NavigationViewModel singleton. When its storyboard
 * finishes, MainWindowViewModel is told to show the "Connect" page, so that switch waits for the
 * animation to end. Its inner frame, like MixTop's, accepts only new navigations.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace RenraDex.Keyboard.LT67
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

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // The page switch runs from Completed instead of from Loaded, so it happens only after
            // the animation has played out.
            MainWindowViewModel.Instance.PageCmd.Execute("Connect");
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
        }

        private void frmMain_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Cancelling every non-New mode stops the frame's journal from restoring an earlier
            // page on Back, Forward or Refresh.
            if (e.NavigationMode != System.Windows.Navigation.NavigationMode.New)
            {
                e.Cancel = true;
            }
        }
    }
}
