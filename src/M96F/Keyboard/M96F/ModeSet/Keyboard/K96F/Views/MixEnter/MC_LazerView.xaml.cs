using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public partial class MC_LazerView : Page
    {
        public MC_LazerView()
        {
            InitializeComponent();
            DataContext = MC_LazerViewModel.Instance;
            Loaded += (s, e) => MC_LazerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_LazerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
