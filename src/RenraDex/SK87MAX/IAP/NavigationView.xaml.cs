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
        }

        /// <summary>
        /// Runs when CustomStoryboard1 completes and passes "NavigationView" to the main window's
        /// PageCmd.
        /// </summary>
        private void CustomStoryboard1_Completed(object sender, EventArgs e)
        {
            MainWindowViewModel.Instance.PageCmd.Execute("NavigationView");
        }
    }
}
