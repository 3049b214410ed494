using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MW_RotateView : Page
    {
        public MW_RotateView()
        {
            InitializeComponent();
            DataContext = MW_RotateViewModel.Instance;
            Loaded += (s, e) => MW_RotateViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MW_RotateViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
