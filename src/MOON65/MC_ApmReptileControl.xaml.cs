using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class MC_ApmReptileControl : Page
    {
        public MC_ApmReptileControl()
        {
            InitializeComponent();
            DataContext = MC_ApmReptileViewModel.Instance;
            Loaded += (s, e) => MC_ApmReptileViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmReptileViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
