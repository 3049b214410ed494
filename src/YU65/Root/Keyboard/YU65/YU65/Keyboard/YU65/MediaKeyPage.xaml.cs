using System.Windows.Controls;

namespace RenraDex.Keyboard.YU65
{
    public partial class MediaKeyPage : Page
    {
        public MediaKeyPage()
        {
            InitializeComponent();
            DataContext = MediaModeViewModel.Instance;
            Loaded += (s, e) => MediaModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MediaModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
