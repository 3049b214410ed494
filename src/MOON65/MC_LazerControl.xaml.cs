using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class MC_LazerControl : Page
    {
        public MC_LazerControl()
        {
            InitializeComponent();
            DataContext = MC_LazerViewModel.Instance;
            Loaded += (s, e) => MC_LazerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_LazerViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
