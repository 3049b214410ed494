/*
 * Code-behind for a WPF page that uses the shared NavigationViewModel instance as its data
 * context. The page's Loaded and Unloaded events are forwarded to that model's commands. When the
 * storyboard handler runs, it asks the main window model to show the home page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Helpers;
using RenraDex.LightSync;

namespace RenraDex.FENVAVO_PRO.IAP
{
    /// <summary>
    /// NavigationView.xaml 的交互逻辑
    /// </summary>
    public partial class NavigationView : System.Windows.Controls.Page
    {
        public NavigationView()
        {
            InitializeComponent();
            // Every instance of this page shares the one NavigationViewModel singleton.
            DataContext = NavigationViewModel.Instance;
            Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
        }

        /// <summary>
        /// Passes the enum name as text, the same form the page commands in this code parse back
        /// with Enum.Parse.
        /// </summary>
        private void StoryBoard_Completed(object sender, EventArgs e)
        {
            MainWindowViewModel.Instance.PageCmd.Execute(HomePageCmd.SHOW_COMMAND.ToString());
        }
    }
}
