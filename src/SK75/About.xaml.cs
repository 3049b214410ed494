/*
 * Code-behind for the About page: it binds the page to the shared AboutViewModel singleton and
 * forwards the page's Loaded and Unloaded events to that view model's commands.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Page
    {
        public About()
        {
            InitializeComponent();
            DataContext = AboutViewModel.Instance;
            Loaded += (s, e) => AboutViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => AboutViewModel.Instance.UnloadedCmd.Execute(null);
        }
        private void Gd_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

    }
}
