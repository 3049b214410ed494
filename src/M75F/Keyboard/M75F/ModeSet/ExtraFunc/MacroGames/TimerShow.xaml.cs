using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class TimerShowView : Page
    {
        public TimerShowView()
        {
            InitializeComponent();
            DataContext = MC_TimerViewModel.Instance;
            Loaded += (s, e) => MC_TimerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_TimerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
