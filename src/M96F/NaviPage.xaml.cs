using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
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
