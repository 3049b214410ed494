/*
 * Code-behind for the About page. It binds the page to the shared AboutViewModel.Instance and
 * passes the page's Loaded and Unloaded events to that model's LoadedCmd and UnloadedCmd, with no
 * parameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace RenraDex.Keyboard.Mon65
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
            // WPF can raise Loaded again each time the page re-enters the visual tree, so
            // LoadedCmd may run more than once for one page.
            Loaded += (s, e) => AboutViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => AboutViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void DragGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

    }
}
