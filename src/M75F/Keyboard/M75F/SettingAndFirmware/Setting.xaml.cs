using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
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
