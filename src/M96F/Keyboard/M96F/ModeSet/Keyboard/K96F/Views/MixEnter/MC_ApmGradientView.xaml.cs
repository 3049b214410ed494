using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MC_ApmGradientView : Page
    {
        public MC_ApmGradientView()
        {
            InitializeComponent();
            DataContext = MC_ApmGradientViewModel.Instance;
            Loaded += (s, e) => MC_ApmGradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmGradientViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
