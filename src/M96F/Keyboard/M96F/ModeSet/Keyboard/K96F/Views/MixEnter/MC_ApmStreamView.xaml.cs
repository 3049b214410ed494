using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MC_ApmStreamView : Page
    {
        public MC_ApmStreamView()
        {
            InitializeComponent();
            DataContext = MC_ApmStreamViewModel.Instance;
            Loaded += (s, e) => MC_ApmStreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmStreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
