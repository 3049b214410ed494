using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class ModModePage : Page
    {
        public ModModePage()
        {
            InitializeComponent();
            DataContext = ModModeViewModel.Instance;
            Loaded += (s, e) => ModModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ModModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
