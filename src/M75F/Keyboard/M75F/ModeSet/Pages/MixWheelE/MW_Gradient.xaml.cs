using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MW_GradientView : Page
    {
        public MW_GradientView()
        {
            InitializeComponent();
            DataContext = MW_GradientViewModel.Instance;
            Loaded += (s, e) => MW_GradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MW_GradientViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
