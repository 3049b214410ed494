using System.Windows.Controls;

namespace RenraDex.Keyboard.ID68
{
    public partial class MC_BumpPage : Page
    {
        public MC_BumpPage()
        {
            InitializeComponent();
            DataContext = MC_BumpViewModel.Instance;
            Loaded += (s, e) => MC_BumpViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BumpViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
