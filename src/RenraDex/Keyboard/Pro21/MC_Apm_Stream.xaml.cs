using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro21
{
    public partial class MC_Apm_StreamPage : Page
    {
        public MC_Apm_StreamPage()
        {
            InitializeComponent();
            DataContext = MC_ApmStreamViewModel.Instance;
            Loaded += (s, e) => MC_ApmStreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmStreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
