using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro17
{
    public partial class MC_StreamPage : Page
    {
        public MC_StreamPage()
        {
            InitializeComponent();
            DataContext = MC_ApmStreamViewModel.Instance;
            Loaded += (s, e) => MC_ApmStreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_ApmStreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
