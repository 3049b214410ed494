using System.Windows.Controls;

namespace RenraDex.Keyboard.MC65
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
