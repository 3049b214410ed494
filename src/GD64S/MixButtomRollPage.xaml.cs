using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class MixButtomRollPage : Page
    {
        public MixButtomRollPage()
        {
            InitializeComponent();
            DataContext = MB_RollViewModel.Instance;
            Loaded += (s, e) => MB_RollViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RollViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
