using System.Windows.Controls;

namespace RenraDex.Keyboard.LT64
{
    public partial class SettingPage : Page
    {
        public SettingPage()
        {
            InitializeComponent();
            DataContext = SettingViewModel.Instance;
            Loaded += (s, e) => SettingViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => SettingViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
