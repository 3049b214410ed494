using System.Windows.Controls;

namespace RenraDex.Keyboard.YU65
{
    public partial class ModKeyPage : Page
    {
        public ModKeyPage()
        {
            InitializeComponent();
            DataContext = ModModeViewModel.Instance;
            Loaded += (s, e) => ModModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ModModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
