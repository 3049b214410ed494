using System.Windows.Controls;

namespace RenraDex.Keyboard.SK61
{
    public partial class FullKeyMediaPage : Page
    {
        public FullKeyMediaPage()
        {
            InitializeComponent();
            DataContext = MediaModeViewModel.Instance;
            Loaded += (s, e) => MediaModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MediaModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
