using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64S
{
    public partial class MC_StreamPage : Page
    {
        public MC_StreamPage()
        {
            InitializeComponent();
            DataContext = MC_StreamViewModel.Instance;
            Loaded += (s, e) => MC_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_StreamViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
