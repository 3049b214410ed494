using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MediaModePage : Page
    {
        public MediaModePage()
        {
            InitializeComponent();
            DataContext = MediaModeViewModel.Instance;
            Loaded += (s, e) => MediaModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MediaModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
