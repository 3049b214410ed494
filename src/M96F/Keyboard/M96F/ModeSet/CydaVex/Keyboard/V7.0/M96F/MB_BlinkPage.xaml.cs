using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_BlinkPage : Page
    {
        public MB_BlinkPage()
        {
            InitializeComponent();
            DataContext = MB_BlinkViewModel.Instance;
            Loaded += (s, e) => MB_BlinkViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_BlinkViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
