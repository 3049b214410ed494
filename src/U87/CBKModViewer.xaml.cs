using System.Windows.Controls;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// Combo key, mod action (CBKTrigViewModel: Keyboard/U87/CBKModViewer.xaml).
    /// </summary>
    public partial class CBKModViewer : Page
    {
        public CBKModViewer()
        {
            InitializeComponent();
            DataContext = CBKModViewModel.Instance;
            Loaded += (s, e) => CBKModViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKModViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
