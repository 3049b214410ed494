using System.Windows.Controls;

namespace RenraDex.Keyboard.LT67
{
    public partial class ModModeView : Page
    {
        public ModModeView()
        {
            InitializeComponent();
            DataContext = ModModeViewModel.Instance;
            Loaded += (s, e) => ModModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ModModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
