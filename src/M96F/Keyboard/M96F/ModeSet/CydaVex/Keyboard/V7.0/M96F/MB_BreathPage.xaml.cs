using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_BreathPage : Page
    {
        public MB_BreathPage()
        {
            InitializeComponent();
            DataContext = MB_BreathViewModel.Instance;
            Loaded += (s, e) => MB_BreathViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_BreathViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
