using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class MC_NormallyControl : Page
    {
        public MC_NormallyControl()
        {
            InitializeComponent();
            DataContext = MC_NormallyViewModel.Instance;
            Loaded += (s, e) => MC_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
