using System.Windows.Controls;

namespace RenraDex.Keyboard.GAS68
{
    public partial class ModPage : Page
    {
        public ModPage()
        {
            InitializeComponent();
            DataContext = ModModeViewModel.Instance;
            Loaded += (s, e) => ModModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ModModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
