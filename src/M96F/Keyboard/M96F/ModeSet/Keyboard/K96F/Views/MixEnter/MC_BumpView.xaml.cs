using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MC_BumpView : Page
    {
        public MC_BumpView()
        {
            InitializeComponent();
            DataContext = MC_BumpViewModel.Instance;
            Loaded += (s, e) => MC_BumpViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BumpViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
