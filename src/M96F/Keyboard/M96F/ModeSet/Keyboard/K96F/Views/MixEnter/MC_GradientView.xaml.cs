using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MC_GradientView : Page
    {
        public MC_GradientView()
        {
            InitializeComponent();
            DataContext = MC_GradientViewModel.Instance;
            Loaded += (s, e) => MC_GradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_GradientViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
