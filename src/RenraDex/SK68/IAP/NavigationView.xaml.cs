/*
 * Binds the page to the shared navigation view model, runs its load and unload commands with the
 * page's lifetime, and leaves the page when a storyboard finishes.
 */
using System.Windows.Controls;

namespace RenraDex.SK68.IAP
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
            Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
        }

        void storyboard_Completed(object sender, System.EventArgs e)
        {
            // The page command takes the enum member's name as a string, not the enum value.
            MainWindowViewModel.Instance.PageCmd.Execute(MainPageCMD.SK68_IAP_EXIT.ToString());
        }
    }
}
