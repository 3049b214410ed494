using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class ComboKeyProgPage : Page
    {
        public ComboKeyProgPage()
        {
            InitializeComponent();
            DataContext = CBKTrigViewModel.Instance;
            Loaded += (s, e) => CBKTrigViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKTrigViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
