using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class MixButtomBreathPage : Page
    {
        public MixButtomBreathPage()
        {
            InitializeComponent();
            DataContext = MB_BreathViewModel.Instance;
            Loaded += (s, e) => MB_BreathViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_BreathViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
