using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MC_TimerView : Page
    {
        public MC_TimerView()
        {
            InitializeComponent();
            DataContext = MC_TimerViewModel.Instance;
            Loaded += (s, e) => MC_TimerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_TimerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
