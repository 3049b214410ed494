using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class APM_StreamView : Page
    {
        public APM_StreamView()
        {
            InitializeComponent();
            DataContext = MC_ApmStreamViewModel.Instance;
            Loaded += (s, e) => MC_ApmStreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmStreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
