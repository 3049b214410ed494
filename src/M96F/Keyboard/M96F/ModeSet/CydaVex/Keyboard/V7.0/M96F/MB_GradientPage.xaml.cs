using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_GradientPage : Page
    {
        public MB_GradientPage()
        {
            InitializeComponent();
            DataContext = MB_GradientViewModel.Instance;
            Loaded += (s, e) => MB_GradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_GradientViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
