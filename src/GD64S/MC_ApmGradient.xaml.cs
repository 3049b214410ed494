using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class MC_ApmGradientPage : Page
    {
        public MC_ApmGradientPage()
        {
            InitializeComponent();
            DataContext = MC_ApmGradientViewModel.Instance;
            Loaded += (s, e) => MC_ApmGradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmGradientViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
