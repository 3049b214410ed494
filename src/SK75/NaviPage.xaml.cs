using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// SK75's top page: a button per page command of its NavigationViewModel and the frame of its sub-pages.
    /// </summary>
    public partial class NaviPage : Page
    {
        public NaviPage()
        {
            InitializeComponent();
            DataContext = NavigationViewModel.Instance;
            Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
