using System.Windows.Controls;

namespace RenraDex.Keyboard.M64F
{
    public partial class SettingPage : Page
    {
        public SettingPage()
        {
            InitializeComponent();
            DataContext = NavigationViewModel.Instance;
            Loaded += (s, e) => NavigationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => NavigationViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
