using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro64
{
    public partial class Pro64_MB_Gradient : Page
    {
        public Pro64_MB_Gradient()
        {
            InitializeComponent();
            DataContext = MB_GradientViewModel.Instance;
            Loaded += (s, e) => MB_GradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_GradientViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
