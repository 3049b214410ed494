using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_RainPage : Page
    {
        public MB_RainPage()
        {
            InitializeComponent();
            DataContext = MB_RainViewModel.Instance;
            Loaded += (s, e) => MB_RainViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RainViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
