using System.Windows.Controls;

namespace RenraDex.Keyboard.SK68
{
    public partial class FullKey_ProgMode : Page
    {
        public FullKey_ProgMode()
        {
            InitializeComponent();
            DataContext = ProgModeViewModel.Instance;
            Loaded += (s, e) => ProgModeViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => ProgModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
