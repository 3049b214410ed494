using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MW_BreathView : Page
    {
        public MW_BreathView()
        {
            InitializeComponent();
            DataContext = MW_BreathViewModel.Instance;
            Loaded += (s, e) => MW_BreathViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MW_BreathViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
