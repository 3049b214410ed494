using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro64
{
    public partial class Pro64_MC_BlinkPage : Page
    {
        public Pro64_MC_BlinkPage()
        {
            InitializeComponent();
            DataContext = MC_BlinkViewModel.Instance;
            Loaded += (s, e) => MC_BlinkViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BlinkViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
