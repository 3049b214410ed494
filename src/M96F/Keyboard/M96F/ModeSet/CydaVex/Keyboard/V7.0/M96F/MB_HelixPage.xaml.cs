using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_HelixPage : Page
    {
        public MB_HelixPage()
        {
            InitializeComponent();
            DataContext = MB_HelixViewModel.Instance;
            Loaded += (s, e) => MB_HelixViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_HelixViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
