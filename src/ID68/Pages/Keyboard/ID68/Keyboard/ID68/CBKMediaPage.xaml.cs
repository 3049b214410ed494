using System.Windows.Controls;

namespace RenraDex.Keyboard.ID68
{
    public partial class CBKMediaPage : Page
    {
        public CBKMediaPage()
        {
            InitializeComponent();
            DataContext = CBKMediaViewModel.Instance;
            Loaded += (s, e) => CBKMediaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKMediaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
