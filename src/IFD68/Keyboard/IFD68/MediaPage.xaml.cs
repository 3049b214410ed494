using System.Windows.Controls;

namespace RenraDex.Keyboard.IFD68
{
    public partial class MediaPage : Page
    {
        public MediaPage()
        {
            InitializeComponent();
            DataContext = MediaModeViewModel.Instance;
            Loaded += (s, e) => MediaModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MediaModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
