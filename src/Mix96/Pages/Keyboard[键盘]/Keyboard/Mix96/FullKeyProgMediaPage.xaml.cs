using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix96
{
    public partial class FullKeyProgMediaPage : Page
    {
        public FullKeyProgMediaPage()
        {
            InitializeComponent();
            DataContext = MediaModeViewModel.Instance;
            Loaded += (s, e) => MediaModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MediaModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
