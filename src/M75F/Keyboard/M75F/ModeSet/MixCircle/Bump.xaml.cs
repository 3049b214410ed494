using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class BumpView : Page
    {
        public BumpView()
        {
            InitializeComponent();
            DataContext = MC_BumpViewModel.Instance;
            Loaded += (s, e) => MC_BumpViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BumpViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
