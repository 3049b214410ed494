using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro21
{
    public partial class MC_Apm_ReptilePage : Page
    {
        public MC_Apm_ReptilePage()
        {
            InitializeComponent();
            DataContext = MC_ApmReptileViewModel.Instance;
            Loaded += (s, e) => MC_ApmReptileViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmReptileViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
