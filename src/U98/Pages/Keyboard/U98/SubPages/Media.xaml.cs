using System.Windows.Controls;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// FullKeyProg Frame: Keyboard/U98/SubPages/Media.xaml.
    /// </summary>
    public partial class MediaSubPage : Page
    {
        public MediaSubPage()
        {
            InitializeComponent();
            DataContext = MediaModeViewModel.Instance;
            Loaded += (s, e) => MediaModeViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MediaModeViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
