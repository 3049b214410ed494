using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class MixButtomStreamPage : Page
    {
        public MixButtomStreamPage()
        {
            InitializeComponent();
            DataContext = MB_StreamViewModel.Instance;
            Loaded += (s, e) => MB_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
