using System.Windows.Controls;

namespace RenraDex.Keyboard.XKL68
{
    public partial class ComboKeyProgTrig : Page
    {
        public ComboKeyProgTrig()
        {
            InitializeComponent();
            DataContext = CBKTrigViewModel.Instance;
            Loaded += (s, e) => CBKTrigViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => CBKTrigViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
