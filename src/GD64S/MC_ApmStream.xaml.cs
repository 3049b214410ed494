using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class MC_ApmStreamPage : Page
    {
        public MC_ApmStreamPage()
        {
            InitializeComponent();
            DataContext = MC_ApmStreamViewModel.Instance;
            Loaded += (s, e) => MC_ApmStreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmStreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
