/*
 * Code-behind for a WPF page that binds to the shared navigation view model, relays load and
 * unload events to its commands, and hands a storyboard's completion to the main window's page
 * command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace RenraDex.IFDNL68.IAP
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
            // Loaded and Unloaded can fire more than once as the page leaves and re-enters the
            // visual tree.
            Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
        }

        //鼠标移到侧边菜单动画完成
        private void NaviMouseFlySb_Completed(object sender, EventArgs e)
        {
            MainWindowViewModel.Instance.PageCmd.Execute("NaviMouseFlyToSuHui");
        }
    }
}
