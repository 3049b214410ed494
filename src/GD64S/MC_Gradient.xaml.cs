using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class MC_GradientPage : Page
    {
        public MC_GradientPage()
        {
            InitializeComponent();
            DataContext = MC_GradientViewModel.Instance;
            Loaded += (s, e) => MC_GradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_GradientViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
