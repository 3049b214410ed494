using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class MC_ApmReptilePage : Page
    {
        public MC_ApmReptilePage()
        {
            InitializeComponent();
            DataContext = MC_ApmReptileViewModel.Instance;
            Loaded += (s, e) => MC_ApmReptileViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmReptileViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
