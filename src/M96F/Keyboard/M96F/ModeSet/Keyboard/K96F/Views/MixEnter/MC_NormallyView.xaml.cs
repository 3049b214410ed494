using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MC_NormallyView : Page
    {
        public MC_NormallyView()
        {
            InitializeComponent();
            DataContext = MC_NormallyViewModel.Instance;
            Loaded += (s, e) => MC_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
