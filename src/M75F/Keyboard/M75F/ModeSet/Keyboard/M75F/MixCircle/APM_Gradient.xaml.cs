using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class APM_GradientView : Page
    {
        public APM_GradientView()
        {
            InitializeComponent();
            DataContext = MC_ApmGradientViewModel.Instance;
            Loaded += (s, e) => MC_ApmGradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmGradientViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
