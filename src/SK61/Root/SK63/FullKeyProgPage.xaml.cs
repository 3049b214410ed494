using System.Windows.Controls;

namespace RenraDex.Keyboard.SK61
{
    public partial class FullKeyProgPage : Page
    {
        public FullKeyProgPage()
        {
            InitializeComponent();
            DataContext = ProgModeViewModel.Instance;
            Loaded += (s, e) => ProgModeViewModel.Instance.LoadedCmd.Execute(gdMouse);
            Unloaded += (s, e) => ProgModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
