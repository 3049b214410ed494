using System.Windows.Controls;

namespace RenraDex.Keyboard.LT64
{
    public partial class CBKTrigMediaPage : Page
    {
        public CBKTrigMediaPage()
        {
            InitializeComponent();
            DataContext = CBKMediaViewModel.Instance;
            Loaded += (s, e) => CBKMediaViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKMediaViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
