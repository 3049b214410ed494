using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix64
{
    public partial class ComboKeyProgTrigView : Page
    {
        public ComboKeyProgTrigView()
        {
            InitializeComponent();
            DataContext = CBKTrigViewModel.Instance;
            Loaded += (s, e) => CBKTrigViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKTrigViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
