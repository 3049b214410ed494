using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro64
{
    public partial class Pro64_MB_Breath : Page
    {
        public Pro64_MB_Breath()
        {
            InitializeComponent();
            DataContext = MB_BreathViewModel.Instance;
            Loaded += (s, e) => MB_BreathViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_BreathViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
