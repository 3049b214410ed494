using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_BumpPage : Page
    {
        public MB_BumpPage()
        {
            InitializeComponent();
            DataContext = MB_BumpViewModel.Instance;
            Loaded += (s, e) => MB_BumpViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_BumpViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
