/*
 * Code-behind for a WPF page whose DataContext is the shared NavigationViewModel instance, with
 * page load and unload forwarded to that view model's commands.
 */
using System.Windows.Controls;

namespace RenraDex.SK87MAX_2.IAP
{
    /// <summary>
    /// NavigationView.xaml 的交互逻辑
    /// </summary>
    public partial class NavigationView : Page
    {
        public NavigationView()
        {
            InitializeComponent();
            DataContext = NavigationViewModel.Instance;
            // Loaded and Unloaded can fire again whenever the page re-enters the visual tree, so
            // these commands may run more than once.
            Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
        }
        private void Page_Loaded(object sender, System.EventArgs e)
        {
            // Sends the view name "HomeView" as the parameter to the main window's page command.
            MainWindowViewModel.Instance.PageCmd.Execute("HomeView");
        }
    }
}
