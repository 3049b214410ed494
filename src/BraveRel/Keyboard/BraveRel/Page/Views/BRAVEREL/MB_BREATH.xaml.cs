using System.Windows.Controls;

namespace RenraDex.Keyboard.BraveRel
{
    public partial class MB_BREATHPage : Page
    {
        public MB_BREATHPage()
        {
            InitializeComponent();
            DataContext = MB_BreathViewModel.Instance;
            Loaded += (s, e) => MB_BreathViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_BreathViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
