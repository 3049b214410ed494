/*
 * Code-behind for the About page that binds it to the shared AboutViewModel instance and relays
 * the page's Loaded and Unloaded events to that view model's commands.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Web;

namespace RenraDex.Keyboard.Mix96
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
            // Loaded fires again whenever the page is shown anew, so LoadedCmd runs with a null
            // parameter each time.
            Loaded += (s, e) => AboutViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => AboutViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
        }
    }
}
