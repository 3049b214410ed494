using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class MixButtomWindPage : Page
    {
        public MixButtomWindPage()
        {
            InitializeComponent();
            DataContext = MB_WindViewModel.Instance;
            Loaded += (s, e) => MB_WindViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_WindViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
