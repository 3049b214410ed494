using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_RollPage : Page
    {
        public MB_RollPage()
        {
            InitializeComponent();
            DataContext = MB_RollViewModel.Instance;
            Loaded += (s, e) => MB_RollViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RollViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
