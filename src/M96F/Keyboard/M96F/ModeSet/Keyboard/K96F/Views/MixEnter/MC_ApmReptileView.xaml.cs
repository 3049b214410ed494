using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MC_ApmReptileView : Page
    {
        public MC_ApmReptileView()
        {
            InitializeComponent();
            DataContext = MC_ApmReptileViewModel.Instance;
            Loaded += (s, e) => MC_ApmReptileViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmReptileViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
