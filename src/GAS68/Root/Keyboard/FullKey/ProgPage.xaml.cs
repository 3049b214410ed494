using System.Windows.Controls;

namespace RenraDex.Keyboard.GAS68
{
    public partial class ProgPage : Page
    {
        public ProgPage()
        {
            InitializeComponent();
            DataContext = ProgModeViewModel.Instance;
            Loaded += (s, e) => ProgModeViewModel.Instance.LoadedCmd.Execute(gdMouse);
            Unloaded += (s, e) => ProgModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
