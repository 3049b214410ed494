using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class MC_BreathPage : Page
    {
        public MC_BreathPage()
        {
            InitializeComponent();
            DataContext = MC_BreathViewModel.Instance;
            Loaded += (s, e) => MC_BreathViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BreathViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
