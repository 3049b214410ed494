using System.Windows.Controls;

namespace RenraDex.Keyboard.SK68
{
    public partial class FullKey_ModMode : Page
    {
        public FullKey_ModMode()
        {
            InitializeComponent();
            DataContext = ModModeViewModel.Instance;
            Loaded += (s, e) => ModModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ModModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
