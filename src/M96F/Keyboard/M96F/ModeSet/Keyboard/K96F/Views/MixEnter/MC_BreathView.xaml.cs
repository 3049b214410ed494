using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MC_BreathView : Page
    {
        public MC_BreathView()
        {
            InitializeComponent();
            DataContext = MC_BreathViewModel.Instance;
            Loaded += (s, e) => MC_BreathViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BreathViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
