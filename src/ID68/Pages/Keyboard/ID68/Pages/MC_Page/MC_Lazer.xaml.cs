using System.Windows.Controls;

namespace RenraDex.Keyboard.ID68
{
    public partial class MC_LazerPage : Page
    {
        public MC_LazerPage()
        {
            InitializeComponent();
            DataContext = MC_LazerViewModel.Instance;
            Loaded += (s, e) => MC_LazerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_LazerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
