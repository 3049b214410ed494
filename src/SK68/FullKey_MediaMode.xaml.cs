using System.Windows.Controls;

namespace RenraDex.Keyboard.SK68
{
    public partial class FullKey_MediaMode : Page
    {
        public FullKey_MediaMode()
        {
            InitializeComponent();
            DataContext = MediaModeViewModel.Instance;
            Loaded += (s, e) => MediaModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MediaModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
