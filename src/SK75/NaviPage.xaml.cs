using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// SK75's top page: a button per page command of its NavigationViewModel, a control per device setting it
    /// sends in the device-config row, and the frame of its sub-pages.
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
