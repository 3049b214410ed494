using System.Windows.Controls;

namespace RenraDex.LightSync
{
    public partial class MB_Gradient : Page
    {
        public MB_Gradient()
        {
            InitializeComponent();
            DataContext = MB_GradientViewModel.Instance;
            Loaded += (s, e) => MB_GradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_GradientViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
