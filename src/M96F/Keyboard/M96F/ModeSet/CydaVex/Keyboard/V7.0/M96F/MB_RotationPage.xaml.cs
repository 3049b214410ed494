using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MB_RotationPage : Page
    {
        public MB_RotationPage()
        {
            InitializeComponent();
            DataContext = MB_RotationViewModel.Instance;
            Loaded += (s, e) => MB_RotationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RotationViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
