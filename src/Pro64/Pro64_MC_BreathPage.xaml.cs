using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro64
{
    public partial class Pro64_MC_BreathPage : Page
    {
        public Pro64_MC_BreathPage()
        {
            InitializeComponent();
            DataContext = MC_BreathViewModel.Instance;
            Loaded += (s, e) => MC_BreathViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BreathViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
