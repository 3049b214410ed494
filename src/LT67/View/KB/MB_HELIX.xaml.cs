using System.Windows.Controls;

namespace RenraDex.Keyboard.LT67
{
    public partial class MB_HelixView : Page
    {
        public MB_HelixView()
        {
            InitializeComponent();
            DataContext = MB_HelixViewModel.Instance;
            Loaded += (s, e) => MB_HelixViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_HelixViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
