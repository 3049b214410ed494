using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class MC_NormallyPage : Page
    {
        public MC_NormallyPage()
        {
            InitializeComponent();
            DataContext = MC_NormallyViewModel.Instance;
            Loaded += (s, e) => MC_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
