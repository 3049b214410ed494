using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class MW_StreamView : Page
    {
        public MW_StreamView()
        {
            InitializeComponent();
            DataContext = MW_StreamViewModel.Instance;
            Loaded += (s, e) => MW_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MW_StreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
