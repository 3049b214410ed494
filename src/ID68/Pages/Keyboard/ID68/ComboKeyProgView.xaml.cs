using System.Windows.Controls;

namespace RenraDex.Keyboard.ID68
{
    public partial class ComboKeyProgViewPage : Page
    {
        public ComboKeyProgViewPage()
        {
            InitializeComponent();
            DataContext = CBKTrigViewModel.Instance;
            Loaded += (s, e) => CBKTrigViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKTrigViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
