using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class MixButtomStarPage : Page
    {
        public MixButtomStarPage()
        {
            InitializeComponent();
            DataContext = MB_StarViewModel.Instance;
            Loaded += (s, e) => MB_StarViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_StarViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
