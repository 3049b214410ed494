using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MW_BlinkView : Page
    {
        public MW_BlinkView()
        {
            InitializeComponent();
            DataContext = MW_BlinkViewModel.Instance;
            Loaded += (s, e) => MW_BlinkViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MW_BlinkViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
