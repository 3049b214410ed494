using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MW_NormallyView : Page
    {
        public MW_NormallyView()
        {
            InitializeComponent();
            DataContext = MW_NormallyViewModel.Instance;
            Loaded += (s, e) => MW_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MW_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
