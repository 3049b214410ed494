using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class MixButtomGradientPage : Page
    {
        public MixButtomGradientPage()
        {
            InitializeComponent();
            DataContext = MB_GradientViewModel.Instance;
            Loaded += (s, e) => MB_GradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_GradientViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
