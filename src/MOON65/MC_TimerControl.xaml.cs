using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class MC_TimerControl : Page
    {
        public MC_TimerControl()
        {
            InitializeComponent();
            DataContext = MC_TimerViewModel.Instance;
            Loaded += (s, e) => MC_TimerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_TimerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
