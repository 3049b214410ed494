using System.Windows.Controls;

namespace RenraDex.Keyboard.SK87
{
    public partial class KeyboardMod : Page
    {
        public KeyboardMod()
        {
            InitializeComponent();
            DataContext = ModModeViewModel.Instance;
            Loaded += (s, e) => ModModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ModModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
