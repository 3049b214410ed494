using System.Windows.Controls;

namespace RenraDex.Keyboard.SK87
{
    public partial class KeyboardMedia : Page
    {
        public KeyboardMedia()
        {
            InitializeComponent();
            DataContext = MediaModeViewModel.Instance;
            Loaded += (s, e) => MediaModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MediaModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
