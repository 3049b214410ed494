using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix64
{
    public partial class MediaMode : Page
    {
        public MediaMode()
        {
            InitializeComponent();
            DataContext = MediaModeViewModel.Instance;
            Loaded += (s, e) => MediaModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MediaModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
