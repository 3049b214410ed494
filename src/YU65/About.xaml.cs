/*
 * Code-behind for a WPF page that binds to the shared AboutViewModel singleton and passes the
 * page's Loaded and Unloaded events on to that view model's commands.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static RenraDex.Keyboard.YU65.NavigationViewModel;

namespace RenraDex.Keyboard.YU65
{
    /// <summary>
    /// About.xaml 的交互逻辑
    /// </summary>
    public partial class About : Page
    {
        public About()
        {
            InitializeComponent();
            DataContext = AboutViewModel.Instance;
            // Each load runs the command with a null parameter.
            Loaded += (s, e) => AboutViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => AboutViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void Gd_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
