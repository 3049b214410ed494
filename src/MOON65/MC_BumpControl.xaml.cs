using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class MC_BumpControl : Page
    {
        public MC_BumpControl()
        {
            InitializeComponent();
            DataContext = MC_BumpViewModel.Instance;
            Loaded += (s, e) => MC_BumpViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BumpViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
