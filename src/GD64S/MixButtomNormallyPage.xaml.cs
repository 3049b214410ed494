using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class MixButtomNormallyPage : Page
    {
        public MixButtomNormallyPage()
        {
            InitializeComponent();
            DataContext = MB_NormallyViewModel.Instance;
            Loaded += (s, e) => MB_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
