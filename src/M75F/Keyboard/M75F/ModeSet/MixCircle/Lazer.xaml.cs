using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public partial class LazerView : Page
    {
        public LazerView()
        {
            InitializeComponent();
            DataContext = MC_LazerViewModel.Instance;
            Loaded += (s, e) => MC_LazerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_LazerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
