using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class MC_BlinkPage : Page
    {
        public MC_BlinkPage()
        {
            InitializeComponent();
            DataContext = MC_BlinkViewModel.Instance;
            Loaded += (s, e) => MC_BlinkViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BlinkViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
