using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix64
{
    public partial class ModMode : Page
    {
        public ModMode()
        {
            InitializeComponent();
            DataContext = ModModeViewModel.Instance;
            Loaded += (s, e) => ModModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ModModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
