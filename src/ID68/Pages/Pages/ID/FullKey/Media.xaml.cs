using System.Windows.Controls;

namespace RenraDex.Keyboard.ID68
{
    public partial class FullKey_MediaPage : Page
    {
        public FullKey_MediaPage()
        {
            InitializeComponent();
            DataContext = MediaModeViewModel.Instance;
            Loaded += (s, e) => MediaModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MediaModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
