using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class MC_GradientControl : Page
    {
        public MC_GradientControl()
        {
            InitializeComponent();
            DataContext = MC_GradientViewModel.Instance;
            Loaded += (s, e) => MC_GradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_GradientViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
