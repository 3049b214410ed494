using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro21
{
    public partial class MC_Apm_GradientPage : Page
    {
        public MC_Apm_GradientPage()
        {
            InitializeComponent();
            DataContext = MC_ApmGradientViewModel.Instance;
            Loaded += (s, e) => MC_ApmGradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmGradientViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
