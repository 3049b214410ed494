using System.Windows.Controls;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public partial class G24ID : Page
    {
        public G24ID()
        {
            InitializeComponent();
            DataContext = G24IDViewModel.Instance;
            Loaded += (s, e) => G24IDViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => G24IDViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
