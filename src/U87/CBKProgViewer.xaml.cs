using System.Windows.Controls;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// Combo key, macro (CBKTrigViewModel: Keyboard/U87/CBKProgViewer.xaml).
    /// </summary>
    public partial class CBKProgViewer : Page
    {
        public CBKProgViewer()
        {
            InitializeComponent();
            DataContext = CBKProgViewModel.Instance;
            Loaded += (s, e) => CBKProgViewModel.Instance.LoadedCmd.Execute(gdKeys);
            Unloaded += (s, e) => CBKProgViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
