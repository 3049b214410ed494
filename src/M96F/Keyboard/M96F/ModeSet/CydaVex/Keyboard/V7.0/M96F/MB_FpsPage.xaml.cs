using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_FpsPage : Page
    {
        public MB_FpsPage()
        {
            InitializeComponent();
            DataContext = MB_FpsViewModel.Instance;
            Loaded += (s, e) => MB_FpsViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_FpsViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
