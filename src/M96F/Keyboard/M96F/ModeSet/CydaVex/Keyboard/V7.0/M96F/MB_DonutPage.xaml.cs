using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_DonutPage : Page
    {
        public MB_DonutPage()
        {
            InitializeComponent();
            DataContext = MB_DonutViewModel.Instance;
            Loaded += (s, e) => MB_DonutViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_DonutViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
