using System.Windows.Controls;

namespace RenraDex.Keyboard.LT67
{
    public partial class MediaModeView : Page
    {
        public MediaModeView()
        {
            InitializeComponent();
            DataContext = MediaModeViewModel.Instance;
            Loaded += (s, e) => MediaModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MediaModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
