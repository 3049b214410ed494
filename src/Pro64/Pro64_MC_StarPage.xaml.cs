using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro64
{
    public partial class Pro64_MC_StarPage : Page
    {
        public Pro64_MC_StarPage()
        {
            InitializeComponent();
            DataContext = MC_StarViewModel.Instance;
            Loaded += (s, e) => MC_StarViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_StarViewModel.Instance.UnloadedCmd.Execute(null);
        }
    }
}
