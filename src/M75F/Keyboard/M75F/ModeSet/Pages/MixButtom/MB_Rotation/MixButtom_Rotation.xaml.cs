using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MixButtom_RotationView : Page
    {
        public MixButtom_RotationView()
        {
            InitializeComponent();
            DataContext = MB_RotationViewModel.Instance;
            Loaded += (s, e) => MB_RotationViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_RotationViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
