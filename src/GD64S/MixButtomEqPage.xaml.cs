using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class MixButtomEqPage : Page
    {
        public MixButtomEqPage()
        {
            InitializeComponent();
            DataContext = MB_EqViewModel.Instance;
            Loaded += (s, e) => MB_EqViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_EqViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
