using System.Windows.Controls;

namespace RenraDex.Keyboard.ID68
{
    public partial class DevCfgPage : Page
    {
        public DevCfgPage()
        {
            InitializeComponent();
            DataContext = SettingViewModel.Instance;
            Loaded += (s, e) => SettingViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => SettingViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
