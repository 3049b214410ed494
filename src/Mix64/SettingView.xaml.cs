using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix64
{
    public partial class SettingView : Page
    {
        public SettingView()
        {
            InitializeComponent();
            DataContext = SettingViewModel.Instance;
            Loaded += (s, e) => SettingViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => SettingViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
