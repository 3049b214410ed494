using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix64
{
    public partial class MC_APM_ReptileView : Page
    {
        public MC_APM_ReptileView()
        {
            InitializeComponent();
            DataContext = MC_ApmReptileViewModel.Instance;
            Loaded += (s, e) => MC_ApmReptileViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmReptileViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
