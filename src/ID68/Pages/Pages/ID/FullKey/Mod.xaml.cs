using System.Windows.Controls;

namespace RenraDex.Keyboard.ID68
{
    public partial class FullKey_ModPage : Page
    {
        public FullKey_ModPage()
        {
            InitializeComponent();
            DataContext = ModModeViewModel.Instance;
            Loaded += (s, e) => ModModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ModModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
