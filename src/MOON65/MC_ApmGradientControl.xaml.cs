using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class MC_ApmGradientControl : Page
    {
        public MC_ApmGradientControl()
        {
            InitializeComponent();
            DataContext = MC_ApmGradientViewModel.Instance;
            Loaded += (s, e) => MC_ApmGradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmGradientViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
