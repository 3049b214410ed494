using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class FullKeyProgM1MediaPage : Page
    {
        public FullKeyProgM1MediaPage()
        {
            InitializeComponent();
            DataContext = MediaModeViewModel.Instance;
            Loaded += (s, e) => MediaModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MediaModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
