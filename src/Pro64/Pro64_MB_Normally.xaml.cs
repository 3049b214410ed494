using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro64
{
    public partial class Pro64_MB_Normally : Page
    {
        public Pro64_MB_Normally()
        {
            InitializeComponent();
            DataContext = MB_NormallyViewModel.Instance;
            Loaded += (s, e) => MB_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
