using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class MC_StarPage : Page
    {
        public MC_StarPage()
        {
            InitializeComponent();
            DataContext = MC_StarViewModel.Instance;
            Loaded += (s, e) => MC_StarViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_StarViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
