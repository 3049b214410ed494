using System.Windows.Controls;

namespace RenraDex.Keyboard.ID68
{
    public partial class FullKey_ProgPage : Page
    {
        public FullKey_ProgPage()
        {
            InitializeComponent();
            DataContext = ProgModeViewModel.Instance;
            Loaded += (s, e) => ProgModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => ProgModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
