using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class APM_ReptileView : Page
    {
        public APM_ReptileView()
        {
            InitializeComponent();
            DataContext = MC_ApmReptileViewModel.Instance;
            Loaded += (s, e) => MC_ApmReptileViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmReptileViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
