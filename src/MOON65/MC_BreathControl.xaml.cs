using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class MC_BreathControl : Page
    {
        public MC_BreathControl()
        {
            InitializeComponent();
            DataContext = MC_BreathViewModel.Instance;
            Loaded += (s, e) => MC_BreathViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BreathViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
