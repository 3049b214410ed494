using RenraDex.Keyboard.SK68;
using RenraDex.UserControl;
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
        }

        /// <summary>
        /// Only new navigations pass; back, forward and refresh in frmMain are cancelled, so
        /// journal history never restores an earlier sub-page.
        /// </summary>
        private void Page_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if(e.NavigationMode != NavigationMode.New)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Selects the keyboard page after the load storyboard ends.
        /// </summary>
        private void PageAnimation_Completed(object sender, EventArgs e)
        {
            MainWindowViewModel.Instance.PageCmd.Execute((int)SelectPage.KboardPage);
        }

        private void btnAppBartest_Click(object sender, RoutedEventArgs e)
        {
        }
        }
}
