using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MediaModePageView : Page
    {
        public MediaModePageView()
        {
            InitializeComponent();
            DataContext = MediaModeViewModel.Instance;
            Loaded += (s, e) => MediaModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MediaModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
