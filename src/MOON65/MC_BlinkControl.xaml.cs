using System.Windows.Controls;

namespace RenraDex.Keyboard.MOON65
{
    public partial class MC_BlinkControl : Page
    {
        public MC_BlinkControl()
        {
            InitializeComponent();
            DataContext = MC_BlinkViewModel.Instance;
            Loaded += (s, e) => MC_BlinkViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BlinkViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
