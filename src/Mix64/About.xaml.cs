/*
 * Code-behind for a page that binds to the shared AboutViewModel instance and forwards the page's
 * Loaded and Unloaded events to that view model's commands.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.Mix64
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
            // Both commands are run with a null parameter.
            Loaded += (s, e) => AboutViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => AboutViewModel.Instance.UnloadedCmd.Execute(null);
        }

        private void gd_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
    }
}
