using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class MC_ApmStreamControl : Page
    {
        public MC_ApmStreamControl()
        {
            InitializeComponent();
            DataContext = MC_ApmStreamViewModel.Instance;
            Loaded += (s, e) => MC_ApmStreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmStreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
