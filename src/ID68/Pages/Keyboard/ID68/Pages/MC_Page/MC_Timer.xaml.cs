using System.Windows.Controls;

namespace RenraDex.Keyboard.ID68
{
    public partial class MC_TimerPage : Page
    {
        public MC_TimerPage()
        {
            InitializeComponent();
            DataContext = MC_TimerViewModel.Instance;
            Loaded += (s, e) => MC_TimerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_TimerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
