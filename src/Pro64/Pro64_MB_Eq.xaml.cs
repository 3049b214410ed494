using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro64
{
    public partial class Pro64_MB_Eq : Page
    {
        public Pro64_MB_Eq()
        {
            InitializeComponent();
            DataContext = MB_EqViewModel.Instance;
            Loaded += (s, e) => MB_EqViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_EqViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
