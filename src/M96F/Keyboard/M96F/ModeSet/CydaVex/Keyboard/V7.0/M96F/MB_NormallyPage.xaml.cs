using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_NormallyPage : Page
    {
        public MB_NormallyPage()
        {
            InitializeComponent();
            DataContext = MB_NormallyViewModel.Instance;
            Loaded += (s, e) => MB_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
