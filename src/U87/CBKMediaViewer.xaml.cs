using System.Windows.Controls;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// Combo key, media (CBKTrigViewModel: Keyboard/U87/CBKMediaViewer.xaml).
    /// </summary>
    public partial class CBKMediaViewer : Page
    {
        public CBKMediaViewer()
        {
            InitializeComponent();
            DataContext = CBKMediaViewModel.Instance;
            Loaded += (s, e) => CBKMediaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKMediaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
